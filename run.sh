#!/usr/bin/env bash
# ./run.sh start: starts the stand-ins for the shop's servers on this machine, then ftp_img on $DISPLAY.
# ./run.sh test: the same stand-ins on their own folder (run/test), then builds and runs the tests.
set -e
cd "$(dirname "$0")"
run=run
[ "$1" = test ] && run=run/test
mkdir -p $run/IMG $run/ftp/Web/upload/produtos/big
ln -sfn Web $run/ftp/web
python=/usr/bin/python3
$python stubs/sqlserver.py 1433 $run/mivino.db & pids=$!
$python -m pyftpdlib -i 127.0.0.1 -p 2121 -w -d $run/ftp -u '<ftp-user>' -P '<ftp-password>' 2>$run/ftp.log & pids="$pids $!"
$python -m http.server -b 127.0.0.1 -d $run/ftp/Web 8080 2>$run/http.log >&2 & pids="$pids $!"
trap 'kill $pids' EXIT
for port in 1433 2121 8080; do
    until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
done
if [ "$1" = test ]; then
    [ -n "$DISPLAY" ] || xvfb=(xvfb-run -a)
    "${xvfb[@]}" dotnet test tests
else
    [ -f $run/bdsgen.db ] || sqlite3 $run/bdsgen.db < db/bdsgen.sql
    dotnet build src
    exe=$PWD/src/bin/Debug/net48/ftp_img.exe
    mono "$exe"
    # After an error the program starts a new copy of itself and exits: the servers wait for it.
    while pgrep -f "$exe" >/dev/null; do sleep 1; done
fi
