#!/bin/bash
# Builds All.sln and runs the tests, from a clean checkout: installs what is missing, starts Firebird.
set -e
cd "$(dirname "$0")"
source ./env.sh
need=""
command -v mono >/dev/null || need="$need mono-complete"
command -v xvfb-run >/dev/null && command -v xauth >/dev/null || need="$need xvfb xauth"
[ -x /usr/sbin/fbguard ] || need="$need firebird3.0-server"
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
start_firebird
dotnet build All.sln -nologo -v q -clp:ErrorsOnly
set +e
# WinForms tests need a display: the tests run under Xvfb.
xvfb-run -a dotnet test tests/Tests.csproj --no-build -nologo --logger "console;verbosity=normal" "$@" 2>&1 | tee /tmp/garneno-test.log
rc=${PIPESTATUS[0]}
passed=$(sed -n 's/^ *Passed: *\([0-9]*\).*/\1/p' /tmp/garneno-test.log | tail -1)
failed=$(sed -n 's/^ *Failed: *\([0-9]*\).*/\1/p' /tmp/garneno-test.log | tail -1)
echo "tests: ${passed:-0} passed, ${failed:-0} failed"
exit $rc
