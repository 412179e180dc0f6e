#!/usr/bin/env bash
# On a clean checkout: installs what is needed, starts the local MariaDB, builds every part, serves the web
# example and runs all tests.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
scripts/install.sh
scripts/db.sh
dotnet build RenlaRa.sln
scripts/web.sh
dotnet test RenlaRa.sln --no-build
