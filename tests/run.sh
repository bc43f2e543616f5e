#!/usr/bin/env bash
# テストを組み立て、PDF プリンターを用意して、Xvfb の下の mono で xunit の net48 コンソールランナーを走らせる
set -e
cd "$(dirname "$0")/.."
dotnet build tests/NumPlace.Tests
bash .ci/pdf-printer.sh
out=tests/NumPlace.Tests/bin/Debug/net48
set +e
MONO_IOMAP=all xvfb-run -a mono "$out/xunit.console.exe" "$out/NumPlace.Tests.dll" | tee "$out/test-output.txt"
status=${PIPESTATUS[0]}
n() { grep -o "$1: [0-9]*" "$out/test-output.txt" | tail -1 | grep -o "[0-9]*"; }
echo "$(( $(n Total) - $(n Errors) - $(n Failed) - $(n Skipped) )) passed, $(( $(n Errors) + $(n Failed) )) failed, $(n Skipped) skipped"
exit "$status"
