namespace ZALRELIN.Device{public delegate void BatteryNotifyEventHandler(object
sender,BatteryNotifyEventArgs e);}
