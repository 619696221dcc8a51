#!/usr/bin/env python3
"""Stand-in for the till's serial devices, on the device end of a socat pseudo-terminal pair:

    socat pty,raw,echo=0,link=/tmp/ttyScan pty,raw,echo=0,link=/tmp/ttyScanDev &
    (ComPort of the device in the master data: /tmp/ttyScan; Mono needs LD_PRELOAD=stubs/ptyshim.so)

    serial_device.py scanner /tmp/ttyScanDev CODE...        sends each barcode + CR (after --prefix)
    serial_device.py schloss /tmp/ttySchlDev --prot WMF --kel 42
                     answers the lock's poll (WMF: ESC, ADDIMAT: '1'/'9') or sends W042 (TBT) / the
                     digits + CR (_0___) / the --dallas text as password + CR (POSIFLEX); ADDIMAT answers
                     STX d1..d6 ETX XOR: the 6 bytes of --dallas for '1', the waiter number as d6 for '9'
    serial_device.py display /tmp/ttyDispDev                 prints what the customer display shows
    serial_device.py schank /tmp/ttySchankDev [--buche "P 012,2"]
                     acknowledges every frame STX payload ETX BCC the till sends (prints the payload) and
                     books the given drinks at the till (SESAM: a type-07 receipt message as payload)
Stops after --seconds (default: runs until killed).
"""
import argparse
import os
import sys
import time

STX, ETX, ACK, NAK, ESC = 2, 3, 6, 0x15, 0x1B


def bcc(data):
    x = 0
    for b in data:
        x ^= b
    return x ^ ETX


def frame(payload):
    data = payload.encode("ascii")
    return bytes([STX]) + data + bytes([ETX, bcc(data)])


def read_some(fd, timeout=0.1):
    import select
    r, _, _ = select.select([fd], [], [], timeout)
    return os.read(fd, 256) if r else b""


def main():
    p = argparse.ArgumentParser()
    p.add_argument("device", choices=["scanner", "schloss", "display", "schank"])
    p.add_argument("tty")
    p.add_argument("codes", nargs="*")
    p.add_argument("--prefix", default="")
    p.add_argument("--prot", default="WMF")
    p.add_argument("--kel", type=int, default=1)
    p.add_argument("--dallas", default="0102030405060708")
    p.add_argument("--buche", action="append", default=[])
    p.add_argument("--seconds", type=float, default=0)
    p.add_argument("--wait", type=float, default=1.0, help="seconds before the first message")
    a = p.parse_args()

    fd = os.open(a.tty, os.O_RDWR | os.O_NOCTTY)
    end = time.time() + a.seconds if a.seconds else None
    out = sys.stdout
    time.sleep(a.wait)

    if a.device == "scanner":
        for code in a.codes:
            os.write(fd, (a.prefix + code + "\r").encode("ascii"))
            print("scanner sent", code, file=out, flush=True)
            time.sleep(0.5)
    elif a.device == "schloss" and a.prot in ("TBT", "_0___", "POSIFLEX"):
        msg = {"TBT": "W{:03d}".format(a.kel), "_0___": "{}\r".format(a.kel), "POSIFLEX": "{}\r".format(a.dallas)}[a.prot]
        os.write(fd, msg.encode("ascii"))
        print("schloss sent", repr(msg), file=out, flush=True)
    elif a.device == "schank":
        for b in a.buche:
            os.write(fd, frame(b))
            print("schank booked", b, file=out, flush=True)

    buf = b""
    while end is None or time.time() < end:
        data = read_some(fd)
        if not data:
            continue
        if a.device == "display":
            print("display:", data.decode("cp437", "replace").replace("\f", "[CLR]").replace("\r\n", " | "), file=out, flush=True)
        elif a.device == "schloss":
            time.sleep(0.005)  # about the time a poll and its answer take at 9600 baud
            for c in data:
                if a.prot == "WMF" and c == ESC:
                    os.write(fd, "W{:03d}".format(a.kel).encode("ascii"))
                elif a.prot == "ADDIMAT" and c in (ord("1"), ord("9")):
                    d = bytes.fromhex(a.dallas)[:6] if c == ord("1") else bytes([0, 0, 0, 0, 0, a.kel & 0xFF])
                    os.write(fd, bytes([STX]) + d + bytes([ETX, bcc(d) ^ ETX]))  # checksum: XOR of the 6 data bytes
        elif a.device == "schank":
            buf += data
            while STX in buf and ETX in buf[buf.index(STX):]:
                s = buf.index(STX)
                e = buf.index(ETX, s)
                if len(buf) < e + 2:
                    break
                payload, check = buf[s + 1:e], buf[e + 1]
                buf = buf[e + 2:]
                ok = check == bcc(payload)
                os.write(fd, bytes([ACK if ok else NAK]))
                print("schank received", payload.decode("ascii", "replace"), "ACK" if ok else "NAK", file=out, flush=True)
            if buf and buf[0] in (ACK, NAK):
                buf = buf[1:]


if __name__ == "__main__":
    main()
