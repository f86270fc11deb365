#!/usr/bin/env bash
# Builds FPUser, the device stand-in and the tests, then runs all tests under Xvfb with mono.
set -e
cd "$(dirname "$0")"
dotnet build tests -c Release
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Release/net48/FPUser.Tests.dll
