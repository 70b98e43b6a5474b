#!/usr/bin/env bash
# Builds everything and runs the tests under Mono and Xvfb, with a registry of their own.
set -eo pipefail
cd "$(dirname "$0")/.."
dotnet build Torlevel.Gozcu.slnx
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
# The start command's environment, with a home (the user's registry lives there), a machine registry and a
# Start menu of the tests' own.
export HOME=$(mktemp -d)
export MONO_IOMAP=all MONO_REGISTRY_PATH=$HOME/machine PATH="$PWD/bin/stubs:$PATH" LD_LIBRARY_PATH="$PWD/bin"
mono bin/RegistryStandIn.exe "$MONO_REGISTRY_PATH/Programs"
cd bin/Tests
# The runner runs in the tests' own folder with the program's settings as its config, since the
# program reads its settings from the entry process's config.
cp "$packages"/xunit.runner.console/2.9.3/tools/net472/*.dll "$packages"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe .
cp Torlevel.Gozcu.Tests.dll.config xunit.console.exe.config
status=0
xvfb-run -a -s "-screen 0 1280x1024x24" mono xunit.console.exe Torlevel.Gozcu.Tests.dll -noshadow -appdomains denied "$@" > $HOME/tests.log 2>&1 || status=$?
# A browser stand-in a test left open must not outlive the run.
pkill -f "$(dirname "$PWD")/stubs/iexplore.exe" || true
cat $HOME/tests.log
grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' $HOME/tests.log | tail -1 |
	awk -F'[:,] *' '{ print $2 - $6 - $8 " passed, " $6 + $4 " failed" }'
exit $status
