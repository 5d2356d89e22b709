"""Stand-in for the SSO server that the agent signs its users in with (a sign-in service that can't be had here).
It checks logins against users.json, serves the SignalR hub script cut to what the agent calls, and the files
under UserContent/ and Update/ beside this script. Usage: python3 server.py PORT"""
import json
import os
import secrets
import sys
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

HERE = os.path.dirname(os.path.abspath(__file__))


class Handler(SimpleHTTPRequestHandler):
    def __init__(self, *args, **kwargs):
        super().__init__(*args, directory=HERE, **kwargs)

    def end_headers(self):
        self.send_header("Access-Control-Allow-Origin", self.headers.get("Origin") or "*")
        super().end_headers()

    def answer(self, status, body, kind="application/json"):
        data = body.encode()
        self.send_response(status)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        if self.path == "/signalr/hubs":
            url = "http://%s/signalr" % self.headers["Host"]
            self.answer(200, "$.connection.hub = $.hubConnection(%s, { useDefaultPath: false });\n" % json.dumps(url), "application/javascript")
        elif self.path.startswith(("/UserContent/", "/Update/")) and ".." not in self.path:
            super().do_GET()
        else:
            self.answer(404, json.dumps({"message": "Tidak ditemukan"}))

    def do_POST(self):
        if self.path != "/api/login":
            return self.answer(404, json.dumps({"message": "Tidak ditemukan"}))
        form = parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        username, password = form.get("username", [""])[0], form.get("password", [""])[0]
        with open(os.path.join(HERE, "users.json")) as f:
            user = json.load(f).get(username)
        if not user or user["password"] != password:
            return self.answer(401, json.dumps({"message": "Username atau password salah"}))
        session = {key: value for key, value in user.items() if key != "password"}
        session["token"] = secrets.token_hex(16)
        self.answer(200, json.dumps(session))


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
