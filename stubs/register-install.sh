#!/bin/sh
# Stand-in for the suite's installer: it does no install, it only records where a version is
# installed, as the installer does in the registry. Mono keeps Registry.LocalMachine as files
# under $MONO_REGISTRY_PATH (key names in lower case, values in values.xml); this writes the
# default value of the version's InstalledVersions key in the Wow6432Node view, which the
# program reads under 64-bit Mono. The folder is stored absolute and with a trailing "/".
# Usage: MONO_REGISTRY_PATH=<folder> stubs/register-install.sh <version> <install folder>
set -e
folder="$(cd "$2" && pwd)/"
key="$MONO_REGISTRY_PATH/LocalMachine/software/wow6432node/syncfusion/essential suite/installedversions/$1"
mkdir -p "$key"
printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$folder" > "$key/values.xml"
