#!/usr/bin/env python3
"""Stand-in for a card payment terminal (for the SDK stand-ins stubs/Hobex.ECR.Terminal and stubs/TimApi).

Listens on loopback (the address and port of the terminal's master data) and answers one request per
connection (protocol: see stubs/EcrLink.cs). It approves an amount up to --limit cents and declines a
higher one ("Limit überschritten"); approved payments get a running receipt number and a transaction id
made from the terminal id, the receipt number and the amount, and come with merchant and customer
receipt lines. Reversals look the payment up by receipt number or transaction id; the end-of-day (BALANCE)
lists and closes the batch. With --password a logon that sends another password is refused.

    python3 stubs/ecr_terminal.py --port 20007 [--limit 100000] [--delay 0.2] [--password PW]
"""
import argparse
import datetime
import socketserver
import threading
import time

state = {"receipt": 0, "batch": []}
lock = threading.Lock()
args = None

OPS = {"PURCHASE": "Kauf", "REFUND": "Gutschrift", "REVERSAL": "Storno", "PREAUTH": "Reservierung",
       "PREPARTIAL": "Teilreservierung", "CAPTURE": "Buchung", "PRECANCEL": "Reservierung Storno"}


def euro(cents):
    return "EUR {:d},{:02d}".format(cents // 100, cents % 100)


def receipt(title, tid, width, lines):
    out = ["-" * width, title.center(width).rstrip(), "-" * width]
    for left, right in lines:
        gap = max(2, width - len(left) - len(right))
        out.append(left + " " * gap + right)
    out.append("=" * width)
    return out


class Handler(socketserver.StreamRequestHandler):
    def send(self, *fields):
        self.wfile.write(("\t".join(fields) + "\n").encode("utf-8"))
        self.wfile.flush()

    def status(self, text, wait=False):
        self.send("S", text, "W" if wait else "B")
        time.sleep(args.delay)

    def handle(self):
        line = self.rfile.readline().decode("utf-8").strip()
        if not line:
            return
        parts = line.split(";")
        op, kv = parts[0], dict(p.split("=", 1) for p in parts[1:] if "=" in p)
        tid = kv.get("tid") or "T0001"
        width = int(kv.get("width") or 40)
        amount = int(kv.get("amount") or 0)
        ref = kv.get("ref", "")
        now = datetime.datetime.now().strftime("%d.%m.%Y %H:%M:%S")

        if op == "LOGON" and args.password is not None and kv.get("pw", "") != args.password:
            self.send("R", "55", "Passwort falsch")
            self.send("E")
            return

        if op in ("LOGON", "LOGOFF", "COMMIT", "STATUS", "DIAGNOSIS"):
            self.status("Bitte warten...")
            self.send("R", "00", {"LOGON": "Anmeldung OK", "LOGOFF": "Abmeldung OK", "COMMIT": "OK",
                                  "STATUS": "Terminal bereit", "DIAGNOSIS": "Diagnose OK"}[op])
            self.send("F", "VERSION", "Stand-in 1.0")
            if op in ("STATUS", "DIAGNOSIS"):
                for l in receipt(op.capitalize(), tid, width, [("Terminal", tid), ("Datum", now)]):
                    self.send("M", l)
            self.send("E")
            return

        if op == "BALANCE":
            self.status("Tagesabschluss läuft...")
            with lock:
                batch, state["batch"] = state["batch"], []
            total = sum(b["amount"] for b in batch)
            lines = [("Terminal", tid), ("Datum", now), ("Anzahl", str(len(batch))), ("Summe", euro(total))]
            self.send("R", "00", "Tagesabschluss OK")
            for l in receipt("Tagesabschluss", tid, width, lines):
                self.send("C", l)
            self.send("E")
            return

        if op not in OPS:
            self.send("R", "12", "Funktion nicht möglich")
            self.send("E")
            return

        if op == "REVERSAL":
            with lock:
                found = [b for b in state["batch"] if ref and ref in (b["receipt"], b["txid"])]
                if found:
                    state["batch"].remove(found[0])
            if not found:
                self.send("R", "25", "Transaktion unbekannt")
                self.send("E")
                return
            amount = found[0]["amount"]
        else:
            self.status("Karte bitte", True)
            self.status("Bitte warten...")
            if amount > args.limit:
                self.send("R", "05", "Limit überschritten")
                self.send("E")
                return

        with lock:
            state["receipt"] += 1
            no = "{:06d}".format(state["receipt"])
            txid = "{}-{}-{:08d}".format(tid, no, amount)
            if op in ("PURCHASE", "CAPTURE", "PREAUTH"):
                state["batch"].append({"receipt": no, "txid": txid, "amount": amount})
        lines = [("Terminal", tid), ("Datum", now), ("Beleg-Nr.", no), ("Trans-ID", txid),
                 ("Betrag", euro(amount)), ("", "Zahlung erfolgt")]
        self.send("R", "00", "Zahlung erfolgt" if op != "REVERSAL" else "Storno erfolgt")
        self.send("F", "RECEIPTNO", no)
        self.send("F", "TXID", txid)
        self.send("F", "TIP", "0")
        self.send("F", "CVM", "PIN")
        for l in receipt(OPS[op] + " - Händlerbeleg", tid, width, lines):
            self.send("M", l)
        for l in receipt(OPS[op] + " - Kundenbeleg", tid, width, lines):
            self.send("C", l)
        self.send("K", "{} {} {}".format(OPS[op], euro(amount), no))
        self.send("E")


def main():
    global args
    p = argparse.ArgumentParser(description="payment terminal stand-in on loopback")
    p.add_argument("--host", default="127.0.0.1")
    p.add_argument("--port", type=int, required=True)
    p.add_argument("--limit", type=int, default=100000, help="highest approved amount in cents")
    p.add_argument("--delay", type=float, default=0.2, help="seconds per display message")
    p.add_argument("--password", help="the terminal password a logon must send (none: any)")
    args = p.parse_args()
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    with socketserver.ThreadingTCPServer((args.host, args.port), Handler) as srv:
        print("ecr_terminal on {}:{}".format(args.host, args.port), flush=True)
        srv.serve_forever()


if __name__ == "__main__":
    main()
