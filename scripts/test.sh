#!/usr/bin/env bash
# Starts PostgreSQL, creates the test database (audit_test) afresh, builds, and runs the tests.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/setup-db.sh" audit_test
cd "$root"
dotnet test TortaVia.NetTrmp.Audit.slnx
