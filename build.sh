#!/usr/bin/env bash
# Installs what is missing (Debian packages), builds every part into bin/ and runs the tests
# under Xvfb with mono, the user32 stand-in preloaded.
set -euo pipefail
cd "$(dirname "$0")"

need=()
for p in mono-devel xvfb xauth xclip xdotool gcc make libx11-dev libxfixes-dev; do
    dpkg -s "$p" >/dev/null 2>&1 || need+=("$p")
done
if [ ${#need[@]} -gt 0 ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y "${need[@]}"
fi

make -C stubs/user32 OUT="$PWD/bin"
dotnet build MultiWinWeb.slnx

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
set +e
xvfb-run -a -s "-screen 0 1280x1024x24" \
    env LD_PRELOAD="$PWD/bin/libuser32.so" mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" bin/MultiWinWeb.Tests.dll -noshadow -parallel none \
    >bin/test-output.txt 2>&1
rc=$?
set -e
cat bin/test-output.txt
# The closing line in the form CI reads: N passed, N failed
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' bin/test-output.txt |
    awk '{ printf "%d passed, %d failed\n", $1 - $2 - $3 - $4, $2 + $3 }'
exit $rc
