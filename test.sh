#!/usr/bin/env bash
# Builds the solution and runs all tests: the .NET tests, then the Anmeldung tool's net48 tests under Mono on an Xvfb screen.
set -e
cd "$(dirname "$0")"
dotnet build ObbeVia.sln
dotnet test ObbeVia.sln --no-build
XDG_CONFIG_HOME="$(mktemp -d)" xvfb-run -a -s "-screen 0 1280x1024x24" \
  mono tests/ObbeVia.Anmeldung.Tests/bin/Debug/net48/xunit.console.exe tests/ObbeVia.Anmeldung.Tests/bin/Debug/net48/ObbeVia.Anmeldung.Tests.dll -noshadow
