#!/usr/bin/env bash
# Builds the service and the tests, starts what they need (stubs/run.sh) and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/run.sh
dotnet build tests -v q -nologo
export MONO_IOMAP=all
# The tests run in the runner's own AppDomain, with the service's config as the runner's: in a second AppDomain,
# Mono's settings provider loses the domain's config once the SMS proxy reads its URL setting.
out=tests/bin/Debug/net48
cp "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/* $out/
cp $out/Tests.dll.config $out/xunit.console.exe.config
mono $out/xunit.console.exe $out/Tests.dll -noappdomain "$@"
