#!/usr/bin/env bash
# Builds FPUser and the device stand-in, starts the stand-in on 127.0.0.1:$PORT (4999 unless set)
# with the programming password 1234, then FPUser on it, under xvfb-run -a when there is no screen.
set -e
cd "$(dirname "$0")"
port=${PORT:-4999}
dotnet build stubs -c Release
dotnet build src -c Release
mono stubs/bin/Release/net48/FPDevice.exe "$port" 1234 &
device=$!
trap 'kill $device' EXIT
sleep 1
x=
[ -n "${DISPLAY:-}" ] || x="xvfb-run -a"
$x mono src/bin/Release/net48/FPUser.exe "127.0.0.1:$port"
