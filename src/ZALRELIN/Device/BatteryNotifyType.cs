namespace ZALRELIN.Device{public enum BatteryNotifyType{low=0,normal=1,ok=2,}}
