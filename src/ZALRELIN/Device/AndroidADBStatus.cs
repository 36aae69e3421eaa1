namespace ZALRELIN.Device{public enum AndroidADBStatus{Unknown=0,Enabled=1,Disabled=
2,}}
