#!/usr/bin/env bash
# Builds the library and runs all tests under Mono against the stand-ins, installing what is
# missing (mono-devel, xvfb, gcc, postgresql), and stops what it started.
set -uo pipefail
cd "$(dirname "$0")/.."
need=""
command -v mono >/dev/null || need="$need mono-devel"
command -v xvfb-run >/dev/null || need="$need xvfb"
command -v gcc >/dev/null || need="$need gcc"
[ -x /usr/lib/postgresql/15/bin/postgres ] || need="$need postgresql"
if [ -n "$need" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null || exit 1
fi
dotnet build tests/WBizLogics.Tests -v q -nologo || exit 1
trap 'scripts/standins.sh stop' EXIT
scripts/standins.sh start tests/WBizLogics.Tests/bin/Debug/net48 || exit 1
MONO_IOMAP=all xvfb-run -a dotnet test tests/WBizLogics.Tests --no-build
