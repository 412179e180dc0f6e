#!/usr/bin/env bash
# On a clean checkout: installs what is needed, starts the local MariaDB, builds every part and runs all tests.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
scripts/install.sh
scripts/db.sh
dotnet build RenlaRa.sln
dotnet test RenlaRa.sln --no-build
