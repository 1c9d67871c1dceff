#!/bin/sh
# Builds the program and its tests and runs every test in a process of its own, under a display
# of its own, with the stand-in desktop's minimize: a test's windows, monitoring workers and X
# connection end with it. Needs the stand-in host (stubs/host-up.sh), which it brings up.
set -e
cd "$(dirname "$0")/.."
stubs/host-up.sh
dotnet build tests
cd tests/bin/Debug/net48
export MONO_IOMAP=all
passed=0 failed=0
for test in $(sed -n 's/^ *public void \([A-Za-z0-9_]*\)().*/\1/p' ../../../*Tests.cs); do
    if timeout 300 xvfb-run -a sh -c "./minimize & mono xunit.console.exe DLPSTM.Tests.dll -noappdomain -parallel none -method '*.$test'"; then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        echo "FAILED: $test"
    fi
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
