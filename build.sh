#!/usr/bin/env bash
# Builds the program (bin/Program.exe), its stand-ins and the tests.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -c Debug -nologo -v q "$@"
