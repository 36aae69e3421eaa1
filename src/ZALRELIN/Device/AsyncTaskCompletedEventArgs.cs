/*
 * Completion arguments for an async task, carrying the task, result, status, error code and text;
 * the base Cancelled flag is true exactly when status is Cancelled. Result goes through
 * RaiseExceptionIfNecessary, so reading it throws when an error is set or the task was cancelled,
 * while ResultInternal returns the stored value unchecked.
 */
namespace ZALRELIN.Device{using System;using System.ComponentModel;public class
AsyncTaskCompletedEventArgs:AsyncCompletedEventArgs,IAsyncTaskCompletedEventArgs{
private IAsyncTask task;private object result;private TaskCompletedStatus
status;private int errorCode;private string errorText;public
AsyncTaskCompletedEventArgs(IAsyncTask task,object userState,object result,
TaskCompletedStatus status,int errorCode,string errorText,Exception error):
base(error,status==TaskCompletedStatus.Cancelled,userState){this.task=task;
this.result=result;this.status=status;this.errorCode=errorCode;this.errorText=
errorText;}public IAsyncTask Task{get{return task;}}public bool
IsSuccessCompleted{get{return this.Status==TaskCompletedStatus.Success;}}
public TaskCompletedStatus Status{get{return status;}protected set{status=
value;}}public object ResultInternal{get{return result;}}public object Result{
// ErrorText prefers stored text, then the exception message, then a fixed word for Failure,
// Cancelled or Timeout; a Success with no text returns the stored null or empty value.
get{RaiseExceptionIfNecessary();return result;}}public int ErrorCode{get{return
errorCode;}}public string ErrorText{get{if(string.IsNullOrEmpty(errorText)){if(
Error!=null)return Error.Message;switch(this.status){case TaskCompletedStatus.
Failure:return"Error";case TaskCompletedStatus.Cancelled:return"Cancelled";case
TaskCompletedStatus.Timeout:return"Timeout";}}return errorText;}}bool
IAsyncTaskCompletedEventArgs.Cancelled{get{return base.Cancelled;}}Exception
IAsyncTaskCompletedEventArgs.Error{get{return base.Error;}}object
IAsyncTaskCompletedEventArgs.UserState{get{return base.UserState;}}}}
