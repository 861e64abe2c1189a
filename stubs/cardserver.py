#!/usr/bin/env python3
"""Stand-in for the hotel's card server, for running bridavia's local commands (1-3 and
101-103, http://localhost:8080/) without it. It answers the form POSTs that ClsLogic sends
to mineria/lock/... and prints one line for each request: its path and its fields.

Usage: python3 stubs/cardserver.py EVENTS
EVENTS holds one `eventCode=reply` a line; the reply is the room information that
createCardSecond hands back for that event (see README.md).
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs


def answer(status, msg):
    return json.dumps({"rows": None, "total": None, "msg": msg, "status": status}, ensure_ascii=False, separators=(",", ":"))


SUCCESS = answer("success", "成功")


class CardServer(BaseHTTPRequestHandler):
    events = {}
    issued = {}

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        fields = {key: values[0] for key, values in parse_qs(body, keep_blank_values=True).items()}
        print(self.path, json.dumps(fields, ensure_ascii=False), flush=True)
        name = self.path.rsplit("/", 1)[-1]
        event, card = fields.get("eventCode", ""), fields.get("cardCode", "")
        if name == "createCardSecond":
            reply = self.events.get(event, "")
        elif name == "createCardLast":
            self.issued[card] = event
            reply = SUCCESS
        elif name in ("createCardFailed", "inputRent"):
            reply = SUCCESS
        elif name == "readCardSecond":
            reply = answer("success", self.issued[card]) if card in self.issued else answer("fail", "未知卡")
        elif name == "cancelCardSecond":
            reply = SUCCESS if self.issued.pop(card, None) is not None else answer("fail", "未知卡")
        else:
            self.send_error(404)
            return
        data = reply.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, format, *args):
        pass


def main():
    with open(sys.argv[1], encoding="utf-8") as file:
        for line in file:
            if "=" in line:
                event, reply = line.rstrip("\r\n").split("=", 1)
                CardServer.events[event] = reply
    HTTPServer(("127.0.0.1", 8080), CardServer).serve_forever()


if __name__ == "__main__":
    main()
