#!/usr/bin/env bash
# Builds the solution and runs every xunit test assembly (tests/*.Tests) under mono, windows under Xvfb.
# Prints "N passed, N failed" alone on the last line; exits non-zero on a build error or a failed test.
set -u
cd "$(dirname "$0")/.."
dotnet build HartCommDTM.sln -nologo -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
asms=()
for p in tests/*.Tests/*.Tests.csproj; do
  n=$(basename "$p" .csproj)
  grep -q "$n.csproj" HartCommDTM.sln && asms+=("out/$n.dll")
done
rm -f out/test-results.xml
# The stand-in modem plugged at COM1 in the registry device map, as its driver would do it on a real machine.
mono out/HartMaster.exe plug COM1 >/dev/null || { echo "0 passed, 1 failed"; exit 1; }
export MONO_IOMAP=all
run() { timeout 600 xvfb-run -a mono "$runner" "${asms[@]}" -xml out/test-results.xml -parallel none -noshadow -appdomains denied; }
run
rc=$?
# Now and then Mono's X11 driver throws inside the frame's message loop (Hwnd.AddInvalidArea, "Collection was
# modified"), in about one run of five; the frame's thread ends and the run hangs. Such a run (timed out) is run
# once more; a run with a failed test is not.
if [ $rc -eq 124 ]; then
  echo "test run timed out; running it once more"
  run
  rc=$?
fi
python3 - <<'PY'
import xml.etree.ElementTree as ET
try:
    r = ET.parse('out/test-results.xml').getroot()
    p = sum(int(a.get('passed', 0)) for a in r.iter('assembly'))
    f = sum(int(a.get('failed', 0)) + int(a.get('errors', 0)) for a in r.iter('assembly'))
except Exception:
    p, f = 0, 1
print(f'{p} passed, {f} failed')
PY
exit $rc
