#!/usr/bin/env bash
# Builds the service and the tests, starts what they need (stubs/run.sh) and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/run.sh
dotnet build tests -v q -nologo
export MONO_IOMAP=all
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/Tests.dll -noshadow "$@"
