/*
 * Bridges COM connection-point callbacks to .NET events. The constructor finds the connection
 * point for IAsyncTaskHandlers on the given container and advises this object as its sink, keeping
 * the cookie for later. Each incoming sink call is forwarded to a protected On method that raises
 * the matching event. Subscriptions are changed with lock-free compare-exchange loops. Dispose
 * unadvises and releases the connection point.
 */
namespace ZALRELIN.Device{using System;using System.Runtime.InteropServices.ComTypes;using System.Threading;using System.Runtime.InteropServices;internal class AsyncTaskEventProvider:IAsyncTaskEvents,IAsyncTaskHandlers,IDisposable{private
IConnectionPointContainer connectionPointContainer;private IConnectionPoint
connectionPoint;private int cookie;public AsyncTaskEventProvider(
IConnectionPointContainer container){this.connectionPointContainer=container;
// FindConnectionPoint takes the interface GUID by ref, so it is copied into a local first; Advise
// then returns the cookie that Unadvise needs in Dispose.
Guid handlersId=typeof(IAsyncTaskHandlers).GUID;this.connectionPointContainer.
FindConnectionPoint(ref handlersId,out this.connectionPoint);this.connectionPoint.
Advise(this,out this.cookie);}~AsyncTaskEventProvider(){this.Dispose(false);}
/// <summary>
/// Dispose holds a monitor on this object, so two concurrent calls cannot both unadvise, and
/// nulling the field turns any later call into a no-op.
/// </summary>
public void Dispose(){this.Dispose(true);GC.SuppressFinalize(this);}private
void Dispose(bool disposing){Monitor.Enter(this);try{if(this.connectionPoint!=null){
// The finalizer also reaches this code, because disposing is not checked; exceptions from Unadvise
// or ReleaseComObject are caught and dropped, so Dispose does not throw.
this.connectionPoint.Unadvise(this.cookie);int refCount=Marshal.ReleaseComObject(this
.connectionPoint);this.connectionPoint=null;}}catch(Exception){}finally{
// These explicit interface methods are the COM sink entry points; each passes sender and arguments
// unchanged to its protected On method.
Monitor.Exit(this);}}void IAsyncTaskHandlers.AsyncProgressChanged(Object
sender,IProgressChangedEventArgs e){this.OnAsyncProgressChanged(sender,e);}
void IAsyncTaskHandlers.AsyncCompleted(Object sender,
IAsyncTaskCompletedEventArgs e){this.OnAsyncCompleted(sender,e);}void
IAsyncTaskHandlers.StateChanged(Object sender,EventArgs e){this.OnStateChanged
(sender,e);}void IAsyncTaskHandlers.Canceling(Object sender,EventArgs e){this.
OnCanceling(sender,e);}void IAsyncTaskHandlers.StepChanged(Object sender,
IAsyncTaskStepEventArgs e){this.OnStepChanged(sender,e);}private
IProgressChangedEventHandler asyncProgressChangedHandler;protected void
OnAsyncProgressChanged(Object sender,IProgressChangedEventArgs e){
// The field is read once into a local, so a concurrent unsubscribe that nulls it between the check
// and the call cannot cause a null invocation.
IProgressChangedEventHandler eventHandler=this.asyncProgressChangedHandler;if(
eventHandler!=null)eventHandler(sender,e);}private
IAsyncTaskCompletedEventHandler asyncCompletedHandler;protected void
OnAsyncCompleted(Object sender,IAsyncTaskCompletedEventArgs e){
IAsyncTaskCompletedEventHandler eventHandler=this.asyncCompletedHandler;if(
eventHandler!=null)eventHandler(sender,e);}private EventHandler
stateChangedHandler;protected void OnStateChanged(Object sender,EventArgs e){
EventHandler eventHandler=this.stateChangedHandler;if(eventHandler!=null)
eventHandler(sender,e);}private EventHandler cancelingHandler;protected void
OnCanceling(Object sender,EventArgs e){EventHandler eventHandler=this.
cancelingHandler;if(eventHandler!=null)eventHandler(sender,e);}private
IAsyncTaskStepEventHandler stepChangedHandler;protected void OnStepChanged(
Object sender,IAsyncTaskStepEventArgs e){IAsyncTaskStepEventHandler
eventHandler=this.stepChangedHandler;if(eventHandler!=null)eventHandler(sender
,e);}public event IProgressChangedEventHandler AsyncProgressChanged{add{
// The loop retries until no other thread changed the field between the read and the swap. Example:
// threads A and B both read null; A swaps in a; B's exchange then returns a rather than its
// snapshot null, so B loops and stores a+b.
IProgressChangedEventHandler eventHandler=asyncProgressChangedHandler,
WrappedHandler=null;do{WrappedHandler=eventHandler;eventHandler=Interlocked.
CompareExchange<IProgressChangedEventHandler>(ref asyncProgressChangedHandler,
(IProgressChangedEventHandler)Delegate.Combine(WrappedHandler,value),
eventHandler);}while(eventHandler!=WrappedHandler);}remove{
// Removal uses the same loop with Delegate.Remove; removing a handler that was never added leaves
// the list as it was, and removing the last handler sets the field back to null.
IProgressChangedEventHandler eventHandler=asyncProgressChangedHandler,
WrappedHandler=null;do{WrappedHandler=eventHandler;eventHandler=Interlocked.
CompareExchange<IProgressChangedEventHandler>(ref asyncProgressChangedHandler,
(IProgressChangedEventHandler)Delegate.Remove(WrappedHandler,value),
eventHandler);}while(eventHandler!=WrappedHandler);}}public event
IAsyncTaskCompletedEventHandler AsyncCompleted{add{IAsyncTaskCompletedEventHandler
eventHandler=asyncCompletedHandler,WrappedHandler=null;do{WrappedHandler=
eventHandler;eventHandler=Interlocked.CompareExchange<
IAsyncTaskCompletedEventHandler>(ref asyncCompletedHandler,(
IAsyncTaskCompletedEventHandler)Delegate.Combine(WrappedHandler,value),
eventHandler);}while(eventHandler!=WrappedHandler);}remove{
IAsyncTaskCompletedEventHandler eventHandler=asyncCompletedHandler,
WrappedHandler=null;do{WrappedHandler=eventHandler;eventHandler=Interlocked.
CompareExchange<IAsyncTaskCompletedEventHandler>(ref asyncCompletedHandler,(
IAsyncTaskCompletedEventHandler)Delegate.Remove(WrappedHandler,value),
eventHandler);}while(eventHandler!=WrappedHandler);}}public event EventHandler
Canceling{add{EventHandler eventHandler=cancelingHandler,WrappedHandler=null;do
{WrappedHandler=eventHandler;eventHandler=Interlocked.CompareExchange<
EventHandler>(ref cancelingHandler,(EventHandler)Delegate.Combine(
WrappedHandler,value),eventHandler);}while(eventHandler!=WrappedHandler);}
remove{EventHandler eventHandler=cancelingHandler,WrappedHandler=null;do{
WrappedHandler=eventHandler;eventHandler=Interlocked.CompareExchange<
EventHandler>(ref cancelingHandler,(EventHandler)Delegate.Remove(
WrappedHandler,value),eventHandler);}while(eventHandler!=WrappedHandler);}}
public event EventHandler StateChanged{add{EventHandler eventHandler=
stateChangedHandler,WrappedHandler=null;do{WrappedHandler=eventHandler;
eventHandler=Interlocked.CompareExchange<EventHandler>(ref stateChangedHandler,
(EventHandler)Delegate.Combine(WrappedHandler,value),eventHandler);}while(
eventHandler!=WrappedHandler);}remove{EventHandler eventHandler=
stateChangedHandler,WrappedHandler=null;do{WrappedHandler=eventHandler;
eventHandler=Interlocked.CompareExchange<EventHandler>(ref stateChangedHandler,
(EventHandler)Delegate.Remove(WrappedHandler,value),eventHandler);}while(
eventHandler!=WrappedHandler);}}public event IAsyncTaskStepEventHandler
StepChanged{add{IAsyncTaskStepEventHandler eventHandler=stepChangedHandler,
WrappedHandler=null;do{WrappedHandler=eventHandler;eventHandler=Interlocked.
CompareExchange<IAsyncTaskStepEventHandler>(ref stepChangedHandler,(
IAsyncTaskStepEventHandler)Delegate.Combine(WrappedHandler,value),eventHandler)
;}while(eventHandler!=WrappedHandler);}remove{IAsyncTaskStepEventHandler
eventHandler=stepChangedHandler,WrappedHandler=null;do{WrappedHandler=
eventHandler;eventHandler=Interlocked.CompareExchange<
IAsyncTaskStepEventHandler>(ref stepChangedHandler,(
IAsyncTaskStepEventHandler)Delegate.Remove(WrappedHandler,value),eventHandler);
}while(eventHandler!=WrappedHandler);}}}}
