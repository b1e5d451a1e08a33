#!/usr/bin/env bash
# Builds and starts the stand-in servers on 127.0.0.1 (SQL Server stand-in on SQLSTANDIN_PORT,
# default 14330; published-workflow stand-in on WORKFLOWSTANDIN_PORT, default 18080), runs the
# given command, then stops them. Usage: stubs/with-standins.sh COMMAND [ARGS...]
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
logs="$(mktemp -d)"
pids=()
stop() { for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done; }
trap stop EXIT

start() { # name project port
	dotnet build -v q -nologo "$here/$2" >"$logs/$1.build" 2>&1 || { cat "$logs/$1.build"; exit 1; }
	dotnet run --no-build --project "$here/$2" -- "$3" >"$logs/$1.log" 2>&1 &
	pids+=($!)
	for _ in $(seq 1 120); do
		grep -q "listening on" "$logs/$1.log" && return 0
		kill -0 "${pids[-1]}" 2>/dev/null || break
		sleep 0.5
	done
	echo "$1 did not start:"; cat "$logs/$1.log"; exit 1
}

start sqlserver SqlServer "${SQLSTANDIN_PORT:-14330}"
start workflowserver WorkflowServer "${WORKFLOWSTANDIN_PORT:-18080}"
"$@"
