#!/usr/bin/env bash
# Runs the tests under Mono with the xunit console runner; extra arguments go to the runner.
cd "$(dirname "$0")"
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
exec mono "$runner" tests/bin/Debug/net48/Tests.dll -noshadow "$@"
