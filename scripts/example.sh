#!/usr/bin/env bash
# Starts PostgreSQL, creates the example's database (audit_example) afresh, and runs the example.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/setup-db.sh" audit_example
dotnet run --project "$root/example/TortaVia.NetTrmp.Audit.Example.csproj"
