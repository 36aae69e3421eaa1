/*
 * Step notification for a parent task, built on completion args. The first constructor takes a
 * bare status with no error; the second copies user state, status, code, text and error from a
 * finished step's args. Result is null in both. Static Equals treats two args as the same step
 * when name, step value, value name and status match and UserValue is the same reference.
 */
namespace ZALRELIN.Device{using System;public class AsyncTaskStepEventArgs:
AsyncTaskCompletedEventArgs,IAsyncTaskStepEventArgs,ICancelEventArgs{private
IAsyncTaskExecution parentTask;private string stepName;private TaskStep
stepValue;private string valueName;private object userValue;private bool cancel
;private bool handled;public AsyncTaskStepEventArgs(IAsyncTaskExecution
parentTask,IAsyncTask stepTask,string stepName,TaskStep stepValue,string
valueName,TaskCompletedStatus status):base(stepTask,null,null,status,0,string.
Empty,null){this.parentTask=parentTask;this.stepName=stepName;this.stepValue=
stepValue;this.valueName=valueName;}public AsyncTaskStepEventArgs(
IAsyncTaskExecution parentTask,IAsyncTask stepTask,string stepName,TaskStep
stepValue,string valueName,IAsyncTaskCompletedEventArgs completedArgs):base(
stepTask,completedArgs.UserState,null,completedArgs.Status,completedArgs.
ErrorCode,completedArgs.ErrorText,completedArgs.Error){this.parentTask=
parentTask;this.stepName=stepName;this.stepValue=stepValue;this.valueName=
valueName;}public static bool Equals(IAsyncTaskStepEventArgs a,
IAsyncTaskStepEventArgs b){if(a!=null&&b!=null){if(object.ReferenceEquals(a,b)
)return true;if(object.Equals(a.Name,b.Name)&&a.Value==b.Value&&object.
Equals(a.ValueName,b.ValueName)&&a.UserValue==b.UserValue&&object
.Equals(a.Status,b.Status))return true;}return false;}public
IAsyncTaskExecution ParentTask{get{return parentTask;}}public string Name{get
{return stepName;}}public TaskStep Value{get{return stepValue;}}public string
ValueName{get{return valueName;}}public object UserValue{get{return userValue;}
// Setting Cancel to true also forces Status to Cancelled; setting it back to false leaves that
// status unchanged.
set{userValue=value;}}public bool Cancel{get{return cancel;}set{cancel=value;if
(value)Status=TaskCompletedStatus.Cancelled;}}public bool Handled{get{return
handled;}set{handled=value;}}}}
