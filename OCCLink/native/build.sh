#!/usr/bin/env bash
# Builds the native half of OCCLink (libocclink.so) against Debian's OpenCASCADE packages and installs it in
# /usr/local/lib, where the program and the tests load it (DllImport "occlink"). Needs root (apt-get, install).
# Called by .ci/run; run it by hand once on a new machine before `dotnet test`.
set -eu
here="$(cd "$(dirname "$0")" && pwd)"

packages="libocct-data-exchange-dev libocct-modeling-algorithms-dev libocct-modeling-data-dev libocct-foundation-dev"
command -v cmake >/dev/null 2>&1 || packages="$packages cmake"
command -v g++ >/dev/null 2>&1 || packages="$packages g++"
missing=""
for p in $packages; do
	dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
	apt-get update
	DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends $missing
fi

build="$here/build"
cmake -S "$here" -B "$build" -DCMAKE_BUILD_TYPE=Release
cmake --build "$build" -j "$(nproc)"
cmake --install "$build" --prefix /usr/local
ldconfig
