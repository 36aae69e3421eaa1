/* Stand-in for the crash reporter library (checkuplib.dylib) that the program starts at launch and stops at
   the end: no crash reports are collected or sent from this machine, so both calls do nothing. build.sh
   builds it as libcheckuplib.so; Program.exe.config maps the library's Mac names to it (Mono's dllmap). */
void runCrashReporter(void)
{
}

void stopCrashReporter(void)
{
}
