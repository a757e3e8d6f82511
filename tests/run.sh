#!/usr/bin/env bash
# Builds the solution, starts the stand-ins that the tests use (bucket, SQL Server, serial device; see
# README) and runs every test under Mono with xunit's console runner.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
work=$(mktemp -d)
dotnet build "$root/BackEnd.sln" -nologo -v q -clp:ErrorsOnly
pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
python3 "$root/stubs/bucket_server.py" 9400 "$work/bucket" & pids+=($!)
python3 "$root/stubs/tds_server.py" 9433 "$work/sql-calls.jsonl" & pids+=($!)
rm -f /dev/ttyS77
"$root/stubs/serial/device.sh" /dev/ttyS77 "$work/serial.txt" & pids+=($!)
for _ in $(seq 100); do [ -e /dev/ttyS77 ] && [ -f "$root/stubs/serial/libmodemlines.so" ] && break; sleep 0.1; done
sleep 1
export TEST_WORK=$work MONO_IOMAP=all MONO_EVENTLOG_TYPE=local:$work/eventlog \
  AWS_ENDPOINT_URL_S3=http://127.0.0.1:9400 LD_PRELOAD=$root/stubs/serial/libmodemlines.so
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
status=0
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" "$root/tests/bin/Debug/net48/Tests.dll" \
  -noshadow -parallel none 2>&1 | tee "$work/xunit.txt" || status=$?
summary=$(grep -Eo 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$work/xunit.txt" | tail -1)
read -r total errors failed skipped <<<"$(echo "$summary" | grep -Eo '[0-9]+' | tr '\n' ' ')"
echo "${summary:+$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped}"
exit $status
