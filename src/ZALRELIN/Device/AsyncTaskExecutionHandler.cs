namespace ZALRELIN.Device{public delegate bool AsyncTaskExecutionHandler(
IAsyncTaskExecution sender,object userState);}
