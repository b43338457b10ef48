#!/usr/bin/env bash
# Builds the serial-line shim (stubs/serial-line) and runs every test with it preloaded.
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p stubs/serial-line/bin
gcc -shared -fPIC -O2 -o stubs/serial-line/bin/libserialline.so stubs/serial-line/serialline.c -ldl
LD_PRELOAD="$PWD/stubs/serial-line/bin/libserialline.so" dotnet test tests/Norremex.Tests.csproj "$@"
