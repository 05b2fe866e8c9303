#!/usr/bin/env python3
"""Small working replacement of the setup's update server, on python3's standard library alone.

    python3 stubs/update-server.py FOLDER PORT

Listens on 127.0.0.1:PORT and serves the files under FOLDER by their path, e.g.
bribelia.apps/Bribelia.StarterPack/version.php (the offered version),
bribelia.apps/Bribelia.StarterPack/Bribelia.StarterPack-Setup.exe (the offered setup) and ncsi.txt
(the connectivity probe's answer). Each POSTed body (a crash report) is stored as a new file in
FOLDER/reports/, answered with 200.
"""
import http.server
import os
import sys
import uuid


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        path = os.path.realpath(os.path.join(ROOT, self.path.split("?", 1)[0].lstrip("/")))
        if not path.startswith(ROOT + os.sep) or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, "rb") as f:
            body = f.read()
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        reports = os.path.join(ROOT, "reports")
        os.makedirs(reports, exist_ok=True)
        with open(os.path.join(reports, uuid.uuid4().hex + ".xml"), "wb") as f:
            f.write(body)
        self.send_response(200)
        self.send_header("Content-Length", "0")
        self.end_headers()


if __name__ == "__main__":
    ROOT = os.path.realpath(sys.argv[1])
    http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[2])), Handler).serve_forever()
