#!/usr/bin/env bash
# Starts the app on this machine with the PDF service stand-in beside it: builds, starts the service
# on 127.0.0.1 (port THETA_PORT, 5080 unless set), points the app at it, runs the host, stops the service.
set -euo pipefail
cd "$(dirname "$0")"
bash .ci/install
dotnet build Talnodex.Theta.sln -v q -nologo >/dev/null
port="${THETA_PORT:-5080}"
export THETA_SERVICE_URL="http://127.0.0.1:$port"
Logging__LogLevel__Default=Warning dotnet stubs/PdfService/bin/Debug/net10.0/PdfService.dll --urls "$THETA_SERVICE_URL" &
service=$!
trap 'kill $service' EXIT
until curl -s -o /dev/null "$THETA_SERVICE_URL/Micro/DownloadFile?fileName=none"; do sleep 0.2; done
dotnet host/bin/Debug/net10.0/Talnodex.Theta.Host.dll
