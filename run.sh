#!/usr/bin/env bash
# Starts the portal stand-in on 127.0.0.1, then the stand-in phone with the app pointed at it;
# the portal stops when the phone quits. Options go to the phone (--data DIR).
set -e
cd "$(dirname "$0")"
port=${TALVANIA_PORT:-5080}
dotnet build stubs/Phone/Phone.csproj -v q -nologo -clp:ErrorsOnly >&2
dotnet build stubs/Portal/Portal.csproj -v q -nologo -clp:ErrorsOnly >&2
dotnet stubs/Portal/bin/Debug/net10.0/Portal.dll --urls "http://127.0.0.1:$port" ${TALVANIA_PORTAL_DATA:+--data "$TALVANIA_PORTAL_DATA"} >/dev/null &
portal=$!
trap 'kill $portal 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do
  kill -0 $portal || exit 1
  sleep 0.2
done
export TALVANIA_WEBSERVER_URL="http://127.0.0.1:$port/zaltetix/"
export TALVANIA_PORTAL_URL="http://127.0.0.1:$port/app/"
dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll "$@"
