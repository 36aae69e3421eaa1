#!/usr/bin/env bash
# Builds the program (bin/Program.exe), its stand-ins and the tests.
set -e
cd "$(dirname "$0")"
# The native stand-in libraries that Program.exe.config maps (dllmap).
gcc -shared -fPIC -o stubs/checkuplib/libcheckuplib.so stubs/checkuplib/checkuplib.c
dotnet build tests/Tests.csproj -c Debug -nologo -v q "$@"
