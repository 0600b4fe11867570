#!/bin/sh
# Stand-in for the trace script tracing/tl.bat, which on Windows collects the multipath DSM's boot-time
# event trace with the system's tracing tools and shows it. Here it writes filteredout.txt in its own
# folder: the time, and the trace file that the registry's GlobalLogger FileName names while the DSM's
# trace key is there (Mono's file-backed registry), or that tracing was not enabled.
cd "$(dirname "$0")" || exit 1
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/system/currentcontrolset/control/wmi/globallogger"
file=$(sed -n '/name="FileName"/{n;s/.*>\(.*\)<\/value>.*/\1/p;}' "$key/values.xml" 2>/dev/null)
{
	date
	if [ -d "$key/b77d8337-9bd4-4b78-ab3a-16d27248a53c" ] && [ -n "$file" ]; then
		echo "DSM trace from the boot-time trace file $file"
	else
		echo "Tracing was not enabled when this computer booted: there is no DSM trace."
	fi
} > filteredout.txt
