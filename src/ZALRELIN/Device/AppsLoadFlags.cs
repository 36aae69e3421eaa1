namespace ZALRELIN.Device{public enum AppsLoadFlags{List=0,Boot=1,General=List,All=2,}}
