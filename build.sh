#!/usr/bin/env bash
# Builds the program (bin/Program.exe), its stand-ins and the tests.
set -e
cd "$(dirname "$0")"
# The iMobileDevice.dylib stand-in (stubs/iMobileDevice), copied next to Program.exe by Program.csproj.
mkdir -p stubs/iMobileDevice/bin
gcc -shared -fPIC -O2 -o stubs/iMobileDevice/bin/libiMobileDevice.so stubs/iMobileDevice/imobiledevice.c
dotnet build tests/Tests.csproj -c Debug -nologo -v q "$@"
