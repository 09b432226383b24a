#!/usr/bin/env bash
# Starts the stand-ins, runs the example (example/: creates a part and reads it back) and stops them.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build example -v q -nologo || exit 1
trap 'scripts/standins.sh stop' EXIT
scripts/standins.sh start example/bin/Debug/net48 >/dev/null || exit 1
MONO_IOMAP=all xvfb-run -a mono example/bin/Debug/net48/Example.exe
