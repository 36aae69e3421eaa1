#!/usr/bin/env bash
# Builds the program (bin/Program.exe), its stand-ins and the tests.
set -e
cd "$(dirname "$0")"
# The converter engine stand-in (stubs/converter), copied next to Program.exe by Program.csproj.
mkdir -p stubs/converter/bin
gcc -shared -fPIC -O2 -pthread -o stubs/converter/bin/libWSMediaConverter.so stubs/converter/wsconverter.c
dotnet build tests/Tests.csproj -c Debug -nologo -v q "$@"
