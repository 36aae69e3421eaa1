namespace ZALRELIN.Device{public enum BatteryStatus{Unknown=0,Charging=1,DisCharging
=2,NotCharging=3,Full=4,}}
