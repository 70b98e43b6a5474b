#!/bin/sh
# Start command of Torlevel Gozcu on Linux under Mono, standing in for what Windows gives the program at its
# first start: bash stubs/start.sh [START-MENU-FOLDER]
# It needs an X display (DISPLAY) with a system tray for the tray icon; on a bare Xvfb, Debian's trayer gives one.
# START-MENU-FOLDER is the folder of .lnk shortcuts the Applications page lists (default: an empty one).
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
bin="$root/bin"
[ -f "$bin/Torlevel.Gozcu.exe" ] || dotnet build "$root/Torlevel.Gozcu.slnx"

# Mono keeps HKLM in /etc/mono/registry, which only root may write: keep it next to the user's HKCU
# (~/.mono/registry/CurrentUser), then create the keys Windows always has (stubs/Registry).
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$HOME/.mono/registry}"
mono "$bin/RegistryStandIn.exe" "$@"

# The browser and mailto: stand-ins (stubs/Browser) come first; backslash paths open; Help opens .chm files.
export PATH="$bin/stubs:$PATH"
export MONO_IOMAP=all
export MONO_HELP_VIEWER="${MONO_HELP_VIEWER:-xchm}"

# The vendor's services (stubs/VendorServer: word and site lists, world time, updates) from stubs/VendorServer/data,
# on a free loopback port; every web request of the program goes to it through http_proxy.
vendor_log=$(mktemp)
mono "$bin/VendorServer.exe" 0 "$root/stubs/VendorServer/data" >"$vendor_log" &
vendor_pid=$!
trap 'kill $vendor_pid; rm -f "$vendor_log"' EXIT
trap 'exit 130' INT TERM
until grep -q listening "$vendor_log"; do kill -0 $vendor_pid; sleep 0.2; done
export http_proxy="http://127.0.0.1:$(sed -n 's/.*127\.0\.0\.1:\([0-9]*\) .*/\1/p' "$vendor_log")"

# Run through a copy of mono named after the program, so that a second start sees the first by its name
# (Helper.IsApplicationRunning: Process.GetProcessesByName("Torlevel.Gozcu")).
mono_bin=$(readlink -f "$(command -v mono)")
cmp -s "$mono_bin" "$bin/Torlevel.Gozcu" || cp "$mono_bin" "$bin/Torlevel.Gozcu"
"$bin/Torlevel.Gozcu" "$bin/Torlevel.Gozcu.exe"
