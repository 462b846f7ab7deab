#!/usr/bin/env bash
# Builds every project of the solution and runs every test under Mono (README); arguments go to
# the xunit console runner (e.g. -class Tests.Game.MapTests).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build HuntercoinNetGame.sln -c Release -nologo -v quiet
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
run=(mono "$runner" tests/bin/Release/net48/HuntercoinNetGame.Tests.dll -noshadow -parallel none "$@")
# The game needs a display: Xvfb gives it one wherever xvfb-run is found, as a DISPLAY set with no
# X server behind it (CI) fails the game at its first window.
if command -v xvfb-run >/dev/null; then run=(xvfb-run -a "${run[@]}"); fi
output=$(mktemp)
set +e
"${run[@]}" 2>&1 | tee "$output"
status=${PIPESTATUS[0]}
set -e
summary=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$output" | tail -1 || true)
if [ -n "$summary" ]; then
  total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$summary")
  failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$summary")
  errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$summary")
  skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$summary")
  echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
fi
exit "$status"
