namespace ZALRELIN.Device{public delegate bool AsyncTaskWorkCallback(AsyncTask sender
,object userState);}
