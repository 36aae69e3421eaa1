/*
 * Implements IAsyncResult with a wait handle that is created lazily and double-checked under
 * invokeSyncObject, so only one ManualResetEvent is ever made at a time. Subclasses set the
 * completion fields directly.
 */
namespace ZALRELIN.Device{using System;using System.Threading;using System.
ComponentModel;using System.Collections;using System.Collections.Generic;
/// <summary>
/// resetEvent stays null until something reads AsyncWaitHandle, so a task nobody waits on never
/// allocates an event.
/// </summary>
public class AsyncResult:IAsyncResult,IDisposable{internal
ManualResetEvent resetEvent;internal bool isCompleted;internal Thread raisingThread;protected bool synchronous
;protected object userState;internal object invokeSyncObject=new object();
/// <summary>
/// Dispose detaches the event before closing it, so a later AsyncWaitHandle read builds a fresh
/// one; the finalizer path closes nothing.
/// </summary>
public AsyncResult(){}~AsyncResult(){this.Dispose(false);}public void Dispose()
{this.Dispose(true);GC.SuppressFinalize(this);}protected virtual void Dispose(
bool disposing){if(disposing){ManualResetEvent tempRse=this.resetEvent;if(
tempRse!=null){this.resetEvent=null;tempRse.Close();}}}WaitHandle
IAsyncResult.AsyncWaitHandle{get{return AsyncWaitHandle;}}public EventWaitHandle
AsyncWaitHandle{get{if(resetEvent==null){lock(invokeSyncObject){if(this.
resetEvent==null){this.resetEvent=new ManualResetEvent(false);if(this.
isCompleted&&this.raisingThread==null)this.resetEvent.Set();}}}return resetEvent;}}public bool
CompletedSynchronously{get{return this.isCompleted&&this.synchronous;}}
/// <summary>
/// A handle created after completion starts signalled, unless the completion handlers are still
/// running (raisingThread), so late waiters block only until they end.
/// </summary>
public bool Synchronous{get{return synchronous;}}public virtual bool IsCompleted{get{
return isCompleted;}}public object AsyncState{get{return userState;}}public
object UserState{get{return userState;}}public object SyncRoot{get{return
invokeSyncObject;}}}}
