#!/usr/bin/env bash
# Builds and starts TestApp with what it needs: the phone stand-in on COM1, the what-is-my-IP
# stand-in on 127.0.0.1:8071 and an SMTP server on 127.0.0.1:25 that prints each mail it gets.
set -e
cd "$(dirname "$0")"
dotnet build -v q -nologo
trap 'kill $(jobs -p) 2>/dev/null' EXIT
socat pty,raw,echo=0,link=COM1 EXEC:"mono stubs/PhoneStub/bin/Debug/net48/PhoneStub.exe COM1" &
python3 stubs/ipstub.py 8071 &
/usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:25 &
sleep 1
mono TestApp/bin/Debug/net48/TestApp.exe
