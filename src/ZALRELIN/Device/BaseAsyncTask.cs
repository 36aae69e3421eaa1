/*
 * Base asynchronous task built on AsyncResult. Working code reports progress and steps, then ends
 * the task through FireCompleted or DoComplete, both of which reach Complete. Complete marks the
 * task completed once, under the shared lock. It raises the Completed delegate and then the
 * registered callbacks on the completing thread, and only afterwards signals the wait handle. The
 * outcome is kept as isSuccess plus isCancelled and is mapped to SyncResult or TaskCompletedStatus
 * when asked for. Handlers added after completion are invoked at once rather than missed.
 */
namespace ZALRELIN.Device{using System;using System.Collections.Generic;using System
.ComponentModel;using System.Runtime.InteropServices.ComTypes;using System.
Threading;public class BaseAsyncTask:AsyncResult,IAsyncTask2,IAsyncTask,
IAsyncTaskEvents,ISyncTaskEvents{private string name
;private IAsyncTaskStepEventArgs lastStepEventArgs;private
IAsyncTaskStepEventHandler stepChanged;private
IProgressChangedEventHandler asyncProgressChanged;protected bool isCancelled;
/// <summary>
/// status starts as Success and changes only through the private CompletedStatus setter; the
/// parameterless GetCompletedEventArgs treats Failure here as failed even when isSuccess is true.
/// </summary>
private int lastPercent;internal TaskCompletedStatus status=
TaskCompletedStatus.Success;internal int errorCode;internal string errorText;
internal Exception error;internal SyncCompletedHandler completed;
/// <summary>
/// Each extra callback maps to its own userState; adding the same handler twice keeps the first
/// userState, and FireCompletedCallbacks passes each handler its stored state.
/// </summary>
private Dictionary<SyncCompletedHandler,object>completedCallbacks=new
Dictionary<SyncCompletedHandler,object>();protected bool isSuccess=true;
private object syncObject;protected AsyncTaskState taskState;public
BaseAsyncTask(){}public BaseAsyncTask(SyncCompletedHandler completed,object
userState){this.completed=completed;this.userState=userState;}public
BaseAsyncTask(string name,SyncCompletedHandler completed,object userState){this
.name=name;this.completed=completed;this.userState=userState;}public int
LastPercent{get{return this.lastPercent;}}protected override void Dispose(bool
disposing){if(disposing){if(!IsCompleted)Cancel();}base.Dispose(disposing);}
/// <summary>
/// Cancel does nothing once the task is completed or already cancelled. Otherwise it marks the task
/// failed and cancelled and raises Canceling. It completes at once only for synchronous tasks or
/// ones still in state None; in any other case it just sets the flag that CanContinue and the waits
/// check. Sleep cuts waits over 500 ms into 500 ms slices and stops on cancel or completion, so
/// 1200 ms runs up to three slices, about 1500 ms.
/// </summary>
public virtual void Cancel(){if(!IsCompleted&&!this.isCancelled){this.
isCancelled=true;this.isSuccess=false;OnCanceling(EventArgs.Empty);if(
synchronous||this.taskState==AsyncTaskState.None)Complete();}}public void
Sleep(int millisecondsTimeout){if(millisecondsTimeout<=500)WaitDoneInternal(
millisecondsTimeout);else{int tickCount=Environment.TickCount;while(!
IsCancelled&&!IsCompleted&&Environment.TickCount-tickCount<millisecondsTimeout)
WaitDoneInternal(500);}}public virtual bool WaitDone(){return this.WaitDone(-1);}public
virtual bool WaitDone(int millisecondsTimeout){OnWaiting(EventArgs.Empty);
// WaitDoneInternal skips waiting when the task is cancelled, or when it is completed and no other
// thread is still raising completion. It does not wait on the raising thread itself, which would
// block on its own unset handle. It returns IsSuccessCompleted, so a timeout yields false.
// WaitResult then builds Timeout args from current values without cancelling the task.
return WaitDoneInternal(millisecondsTimeout);}public
IAsyncTaskCompletedEventArgs WaitResult(int millisecondsTimeout){this.WaitDone(
millisecondsTimeout);if(this.IsCompleted)return GetCompletedEventArgs();else
return new AsyncTaskCompletedEventArgs(this,this.UserState,this.Result,
TaskCompletedStatus.Timeout,this.ErrorCode,this.ErrorText,this.Error);}private
bool WaitDoneInternal(int millisecondsTimeout){WaitHandle tempWaiter=null;lock(
invokeSyncObject){if((!isCompleted||(raisingThread!=null&&raisingThread!=Thread.CurrentThread))&&!isCancelled)tempWaiter=AsyncWaitHandle;}if(
tempWaiter!=null)tempWaiter.WaitOne(millisecondsTimeout,false);return
this.IsSuccessCompleted;}private EventHandler canceling,waiting;private
ProgressChangedEventHandler progressChanged;protected virtual
void OnCanceling(EventArgs e){EventHandler eventHandler=this.canceling;if(
eventHandler!=null)eventHandler(this,e);}public void ReportProgress(
ProgressChangedEventArgs e){this.OnProgress(e);}public void OnProgress(int
percent){this.OnProgress(percent,this.userState);}public void OnProgress(int
percent,object userState){CancelableProgressChangedEventArgs e=new
CancelableProgressChangedEventArgs(percent,userState);OnProgress(e);if(e.Cancel
)Cancel();}protected virtual void OnProgress(ProgressChangedEventArgs e){
// lastPercent is stored before handlers run. The int overloads pass a
// CancelableProgressChangedEventArgs, and a handler that sets Cancel on it cancels the task after
// all handlers return. OnStepChanged skips handlers when it is given the same args object as last
// time, and a step whose Cancel is set cancels the task even with no handlers attached.
this.lastPercent=e.ProgressPercentage;ProgressChangedEventHandler eventHandler=
this.progressChanged;if(eventHandler!=null)eventHandler(this,e);}internal
IAsyncTaskCompletedEventHandler acompleted;protected virtual void OnCompleted(
SyncCompletedEventArgs e){SyncCompletedHandler eventHandler=completed;if(
eventHandler!=null)eventHandler(this,e);FireCompletedCallbacks();}protected
virtual void OnWaiting(EventArgs e){EventHandler eventHandler=waiting;if(
eventHandler!=null)eventHandler(this,e);}protected virtual void OnStepChanged(
IAsyncTaskStepEventArgs e){IAsyncTaskStepEventHandler eventHandler=this.
stepChanged;if(eventHandler!=null){if(!object.ReferenceEquals(e,this.
lastStepEventArgs)){eventHandler(this,e);this.lastStepEventArgs=e;}}if(e.Cancel)
Cancel();}public void FireCompleted(bool isSuccess){this.DoComplete(isSuccess);
}public void FireCompleted(Exception exception){this.DoComplete(false,exception
);}public void FireCompleted(SyncCompletedEventArgs e){if(!isCompleted){this.
SyncResult=e.Result;this.error=e.Error;this.errorCode=e.ErrorCode;this.
errorText=e.ErrorText;this.Complete();}}protected void DoComplete(bool
isSucceed){isSuccess=isSucceed;Complete();}protected void DoComplete(bool
isSucceed,Exception exception){isSuccess=isSucceed;if(exception!=null)
ErrorText=exception.Message;this.error=exception;Complete();}protected void
Complete(SyncCompletedEventArgs e){bool raiseEvent=false;lock(invokeSyncObject){
// raiseEvent is true when the task had already completed, so a second Complete raises nothing and
// only sets the handle again. If a handler throws, the finally block still clears raisingThread
// and sets the handle, and the exception reaches the caller. FireCompleted with args checks
// isCompleted first, so it copies no fields after completion.
raiseEvent=this.IsCompleted;isCompleted=true;if(!raiseEvent)raisingThread=Thread.CurrentThread;}try{if(!raiseEvent)OnCompleted(e);}finally{
// The wait handle is set after handlers have run, so waiters, also those that come while the
// handlers run on another thread, wake only once completion callbacks have finished.
lock(invokeSyncObject){if(!raiseEvent)raisingThread=null;if(resetEvent!=null)resetEvent.Set();}}}protected void
Complete(){this.Complete(GetCompltedEventArgs(this.isSuccess));}public
SyncCompletedEventArgs GetCompltedEventArgs(){return GetCompltedEventArgs(this.
SyncResult);}public SyncCompletedEventArgs GetCompltedEventArgs(bool isSucceed)
{SyncResult syncResult;if(this.isCancelled)syncResult=SyncResult.Cancelled;else
syncResult=isSucceed?SyncResult.Success:SyncResult.Failure;return
GetCompltedEventArgs(syncResult);}public SyncCompletedEventArgs
GetCompltedEventArgs(SyncResult syncResult){return new SyncCompletedEventArgs(
userState,syncObject,syncResult,errorCode,errorText,error,lastPercent,this.
Result);}public void AddCompleteEvent(SyncCompletedHandler completed,object
userState){if(completed!=null){lock(invokeSyncObject){if(!completedCallbacks.
ContainsKey(completed))completedCallbacks.Add(completed,userState);}if(
isCompleted)completed(this,new SyncCompletedEventArgs(userState,syncObject,this
.SyncResult,errorCode,errorText,error,lastPercent,this.Result));}}public void
RemoveCompleteEvent(SyncCompletedHandler completed){if(completed!=null){lock(
invokeSyncObject){bool ret=completedCallbacks.Remove(completed);}}}public void
FireCompletedCallbacks(){Dictionary<SyncCompletedHandler,object>tempDicts=null;
// The callbacks are copied under the lock and invoked outside it, so a callback can add or remove
// callbacks without breaking enumeration. Each callback gets progress 100 whatever lastPercent is.
// AddCompleteEvent also calls a new handler at once when the task has already completed.
lock(invokeSyncObject){tempDicts=new Dictionary<SyncCompletedHandler,object>(
completedCallbacks);}foreach(KeyValuePair<SyncCompletedHandler,object>pair in
tempDicts){if(pair.Key!=null)pair.Key(this,new SyncCompletedEventArgs(pair.
Value,syncObject,this.SyncResult,errorCode,errorText,error,100,this.Result));}
}public SyncResult SyncResult{get{return
isSuccess?SyncResult.Success:this.isCancelled?SyncResult.Cancelled:SyncResult
.Failure;}set{switch(value){case SyncResult.Cancelled:isCancelled=true;
// The getter checks isSuccess first, so it reports Cancelled only when isSuccess is false and
// isCancelled is true. The setter maps Timeout to a plain failure, so reading back gives Failure;
// values outside these four cases change nothing.
isSuccess=false;break;case SyncResult.Failure:isSuccess=false;break;case
SyncResult.Timeout:isSuccess=false;break;case SyncResult.Success:isSuccess=
true;break;}}}public object SyncObject{get{return syncObject;}protected set{
syncObject=value;}}public bool IsSuccess{get{return isSuccess;}protected set{
// Result returns the boxed isSuccess unless a derived class overrides it.
isSuccess=value;}}public bool IsSuccessCompleted{get{return isCompleted&&
isSuccess;}}public bool IsCancelled{get{return isCancelled;}}public virtual
object Result{get{return isSuccess;}}public string ErrorText{get{if(this.
errorText==null)return string.Empty;return this.errorText;}set{this.errorText=
value;}}public int ErrorCode{get{return this.errorCode;}set{this.errorCode=
value;}}public Exception Error{get{return error;}protected set{error=value;}}
/// <summary>
/// The Completed event below checks isCompleted under the same lock that Complete uses. A handler
/// is therefore either added before completion and raised by Complete, or invoked directly on
/// subscription with the current args.
/// </summary>
public virtual event ProgressChangedEventHandler ProgressChanged{add{
ProgressChangedEventHandler eventHandler=this.progressChanged,WrappedHandler=
null;do{WrappedHandler=eventHandler;eventHandler=Interlocked.CompareExchange<
ProgressChangedEventHandler>(ref this.progressChanged,(
ProgressChangedEventHandler)Delegate.Combine(WrappedHandler,value),eventHandler
);}while(eventHandler!=WrappedHandler);}remove{ProgressChangedEventHandler
eventHandler=this.progressChanged,WrappedHandler=null;do{WrappedHandler=
eventHandler;eventHandler=Interlocked.CompareExchange<
ProgressChangedEventHandler>(ref this.progressChanged,(
ProgressChangedEventHandler)Delegate.Remove(WrappedHandler,value),eventHandler)
;}while(eventHandler!=WrappedHandler);}}public event SyncCompletedHandler
Completed{add{lock(invokeSyncObject){if(!isCompleted){completed=(
SyncCompletedHandler)Delegate.Combine(completed,value);}else{if(value!=null)
value(this,GetCompltedEventArgs(this.isSuccess));}}}remove{this.completed=(
SyncCompletedHandler)Delegate.Remove(this.completed,value);}}public event
EventHandler Canceling{add{EventHandler eventHandler=this.canceling,
WrappedHandler=null;do{WrappedHandler=eventHandler;eventHandler=Interlocked.
CompareExchange<EventHandler>(ref this.canceling,(EventHandler)Delegate.
Combine(WrappedHandler,value),eventHandler);}while(eventHandler!=WrappedHandler
);}remove{EventHandler eventHandler=this.canceling,WrappedHandler=null;do{
WrappedHandler=eventHandler;eventHandler=Interlocked.CompareExchange<
EventHandler>(ref this.canceling,(EventHandler)Delegate.Remove(WrappedHandler,
value),eventHandler);}while(eventHandler!=WrappedHandler);}}public event
EventHandler Waiting{add{EventHandler eventHandler=this.waiting,WrappedHandler=
null;do{WrappedHandler=eventHandler;eventHandler=Interlocked.CompareExchange<
EventHandler>(ref this.waiting,(EventHandler)Delegate.Combine(WrappedHandler,
value),eventHandler);}while(eventHandler!=WrappedHandler);}remove{EventHandler
eventHandler=this.waiting,WrappedHandler=null;do{WrappedHandler=eventHandler;
eventHandler=Interlocked.CompareExchange<EventHandler>(ref this.waiting,(
EventHandler)Delegate.Remove(WrappedHandler,value),eventHandler);}while(
eventHandler!=WrappedHandler);}}public AsyncTaskState State{get{return this.
taskState;}protected set{this.taskState=value;}}public string Name{get{return
name;}protected set{name=value;}}public bool CanContinue{get{return!IsCancelled
&&!IsCompleted;}}public
SyncCompletedEventArgs GetCompletedEventArgs(){return GetCompletedEventArgs(this
.isSuccess&&this.status!=TaskCompletedStatus.Failure);}public SyncCompletedEventArgs GetCompletedEventArgs(bool
isSucceed){TaskCompletedStatus status;if(isCancelled)status=TaskCompletedStatus
.Cancelled;else status=isSucceed?TaskCompletedStatus.Success:
TaskCompletedStatus.Failure;return GetCompletedEventArgs(status);}public
SyncCompletedEventArgs GetCompletedEventArgs(TaskCompletedStatus status){object
result=null;try{result=this.Result;}catch(Exception ex){this.errorText=ex.
Message;this.error=ex;}return new SyncCompletedEventArgs(this,this.UserState,
syncObject,result,status,this.ErrorCode,this.ErrorText,this.Error
);}public TaskCompletedStatus CompletedStatus{get{return status;}private set{
// Setting CompletedStatus to Cancelled also sets isCancelled, so GetCompletedEventArgs then
// reports Cancelled. That method reads Result inside a try, and an exception thrown by an override
// is stored as errorText and error rather than thrown.
status=value;if(value==TaskCompletedStatus.Cancelled)this.isCancelled=true;}}
/// <summary>
/// A new StepChanged subscriber is replayed the last step args at once, but only while the task is
/// not completed and State is Working.
/// </summary>
public event IAsyncTaskStepEventHandler StepChanged{add{stepChanged+=value;
FireLastStepEvent(value);}remove{stepChanged-=value;}}public void
FireLastStepEvent(IAsyncTaskStepEventHandler newHandler){IAsyncTaskStepEventArgs
lastArgs=this.lastStepEventArgs;if(!this.IsCompleted){if(newHandler!=null&&
lastArgs!=null&&this.State==AsyncTaskState.Working)newHandler(this,lastArgs);}
}private EventHandler stateChangedHandler;public event EventHandler StateChanged
{add{EventHandler eventHandler=stateChangedHandler,WrappedHandler=null;do{
WrappedHandler=eventHandler;eventHandler=Interlocked.CompareExchange<
EventHandler>(ref stateChangedHandler,(EventHandler)Delegate.Combine(
WrappedHandler,value),eventHandler);}while(eventHandler!=WrappedHandler);}
remove{EventHandler eventHandler=stateChangedHandler,WrappedHandler=null;do{
WrappedHandler=eventHandler;eventHandler=Interlocked.CompareExchange<
EventHandler>(ref stateChangedHandler,(EventHandler)Delegate.Remove(
WrappedHandler,value),eventHandler);}while(eventHandler!=WrappedHandler);}}
/// <summary>
/// After completion, a new AsyncCompleted handler is still stored and is also started
/// asynchronously with BeginInvoke, so subscribing returns without waiting for it.
/// OnHandleCompletedEvent then lets derived classes see each added handler.
/// </summary>
public event IAsyncTaskCompletedEventHandler AsyncCompleted{add{lock(
invokeSyncObject){if(!isCompleted){acompleted+=value;}else{acompleted+=value;if
(value!=null)value.BeginInvoke(this,GetCompletedEventArgs(),null,null);}}
OnHandleCompletedEvent(value);}remove{acompleted-=value;}}protected virtual void
OnHandleCompletedEvent(Delegate ev){}public event IProgressChangedEventHandler
AsyncProgressChanged{add{asyncProgressChanged+=value;}remove{
asyncProgressChanged-=value;}}}}
