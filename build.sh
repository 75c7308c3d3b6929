#!/usr/bin/env bash
# Builds everything into bin/: the native stand-ins in stubs/ and every project of velbeLio.sln.
# "./build.sh test" then runs the tests on a registry of their own (HOME and MONO_REGISTRY_PATH
# point at a temporary folder).
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin
for lib in advapi32 user32 uxtheme mscoree; do
  gcc -shared -fPIC -O2 -o "bin/lib$lib.so" "stubs/$lib.c" -lpthread -lX11
done
cp bin/libuser32.so bin/libUser32.so
gcc -shared -fPIC -O2 -o bin/libDirectControlInterfaces.so stubs/DirectControlInterfaces.c -lpthread -ldl
cp stubs/sc bin/sc
[ -f bin/DirectControlDevices.txt ] || cp stubs/DirectControlDevices.txt bin/
gcc -O2 -o bin/rentaTo stubs/launcher.c $(pkg-config --cflags --libs mono-2)
mkdir -p bin/FXGen bin/UpdateServer
gcc -O2 -o bin/FXGen/fxgen stubs/FXGen/fxgen.c -lX11
cp stubs/UpdateServer/packages.xml stubs/UpdateServer/licence.txt bin/UpdateServer/
mcs -nologo -out:bin/UpdateServer/setup.exe stubs/UpdateServer/setup.cs
for setup in $(grep -o 'setup="[^"]*"' stubs/UpdateServer/packages.xml | cut -d'"' -f2); do
  cp bin/UpdateServer/setup.exe "bin/UpdateServer/$setup"
done
dotnet build velbeLio.sln -nologo -v q
if [ "${1:-}" = test ]; then
  scratch=/tmp/velbelio-test-$$
  mkdir -p "$scratch"
  trap 'rm -rf "$scratch"' EXIT
  mkdir "$scratch/tmp"
  export DOTNET_CLI_HOME="$HOME" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
  TMPDIR="$scratch/tmp" PATH="$PWD/bin:$PATH" HOME="$scratch/home" MONO_REGISTRY_PATH="$scratch/registry" MONO_IOMAP=all \
    dotnet test tests/velbeLio.Tests.csproj --no-build -nologo "${@:2}"
fi
