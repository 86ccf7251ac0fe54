#!/bin/sh
# The installer's two jobs through Mono's installutil in a new stand-in Windows: a fresh install, then a reinstall.
cd "$(dirname "$0")/.." && rm -rf bin/test
keys='bin/test/C:/Program Files/freeSSHd'; passed=0; failed=0
check() { if "$@"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $*"; fi; }
installutil() { stubs/windows bin/test mono /usr/lib/mono/4.5/installutil.exe ../FreeSSHDInstaller.dll | grep -v '^M: '; }
steps='net stop FreeSSHDService
FreeSSHDService.exe /KeyGen
FreeSSHDService.exe /Service
sc config FreeSSHDService start= auto
net start FreeSSHDService'

check [ "$(KEYGEN_SECONDS=11 installutil)" = "$steps" ]
check [ -s "$keys/DSAKey.cfg" -a -s "$keys/RSAKey.cfg" ]
key=$(cat "$keys/DSAKey.cfg")
check [ "$(installutil)" = "$(echo "$steps" | grep -v KeyGen)" ]
check [ "$(cat "$keys/DSAKey.cfg")" = "$key" ]
check [ "$(grep -la 'Source: SYDARA Setup' bin/test/eventlog/Application/*.log | xargs grep -la 'OnAfterInstall Done' | wc -l)" -eq 2 ]
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
