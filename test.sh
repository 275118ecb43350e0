#!/usr/bin/env bash
# Builds the whole suite and runs every test project under tests/:
# net48 ones under Mono with the xunit console runner (inside xvfb-run, for WinForms),
# net10.0 ones with dotnet test.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build ObdeNex.slnx -nologo -v q -clp:ErrorsOnly
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
for proj in $(dotnet sln ObdeNex.slnx list | grep '^tests/'); do
  dir=$(dirname "$proj"); name=$(basename "$proj" .csproj)
  if grep -q '<TargetFramework>net48<' "$proj"; then
    xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" mono "$runner" "$dir/bin/Debug/$name.dll" -noshadow -parallel none
  else
    dotnet test "$proj" --no-build -nologo
  fi
done
