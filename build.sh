#!/usr/bin/env bash
# Builds the program (bin/Program.exe), its stand-ins and the tests.
set -e
cd "$(dirname "$0")"
# The native stand-in libraries that Program.exe.config maps (dllmap); Program.csproj copies them
# next to Program.exe.
gcc -shared -fPIC -o stubs/checkuplib/libcheckuplib.so stubs/checkuplib/checkuplib.c
mkdir -p stubs/converter/bin stubs/iMobileDevice/bin
gcc -shared -fPIC -O2 -pthread -o stubs/converter/bin/libWSMediaConverter.so stubs/converter/wsconverter.c
gcc -shared -fPIC -O2 -o stubs/iMobileDevice/bin/libiMobileDevice.so stubs/iMobileDevice/imobiledevice.c
dotnet build tests/Tests.csproj -c Debug -nologo -v q "$@"
