#!/usr/bin/env bash
# Builds everything (view, texts, stand-ins, start program, tests) and runs all tests under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build IntegratedVision.slnx -nologo -v q
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
    bin/TpsViewIntegratedVision.Tests.dll -parallel none -noshadow -xml bin/TestResults.xml
python3 -c "import xml.etree.ElementTree as E; a = E.parse('bin/TestResults.xml').getroot()[0]; print(a.get('passed') + ' passed, ' + a.get('failed') + ' failed')"
