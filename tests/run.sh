#!/usr/bin/env bash
# Installs what is missing (Mono, Xvfb, socat, a C compiler), builds Kassa and its tests, runs the tests under Mono and Xvfb.
# Prints the closing line "N passed, N failed"; exits non-zero when the build or a test fails.
set -euo pipefail
cd "$(dirname "$0")/.."
need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
command -v socat >/dev/null || need+=(socat)
command -v cc >/dev/null || need+=(gcc libc6-dev)
if [ ${#need[@]} -gt 0 ]; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
dotnet build tests/Kassa.Tests.csproj -nologo -v q -c Debug
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=tests/bin/Debug/net48
rc=0
# The serial-device tests open socat ptys: Mono needs the LD_PRELOAD shim for that (stubs/ptyshim.c).
cc -shared -fPIC -o "$out/ptyshim.so" stubs/ptyshim.c -ldl
xvfb-run -a env LD_PRELOAD="$PWD/$out/ptyshim.so" mono "$runner" "$out/Kassa.Tests.dll" -noshadow -parallel none -xml "$out/result.xml" || rc=$?
python3 - "$out/result.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
total, failed, skipped = int(a.get('total')), int(a.get('failed')) + int(a.get('errors', 0)), int(a.get('skipped'))
print(f"{total - failed - skipped} passed, {failed} failed" + (f", {skipped} skipped" if skipped else ""))
PY
exit $rc
