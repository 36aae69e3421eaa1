namespace ZALRELIN.Device{public enum AccountKind{LocalAccount = Local,None = Unknown,Unknown=0,Local=1,Cloud=2,SIM=3,Static=Local,AllowEdit=Cloud,Mobile=Local,IOS=Cloud,}}
