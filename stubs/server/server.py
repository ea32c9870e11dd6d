#!/usr/bin/env python3
"""Stand-in for the vendor's web server and the reverse geocoding service (stdlib only).

Answers on 127.0.0.1 (default port 8020):
  GET  .../Setup.Jalnolin.WaterCom.xml   the setup XML beside this file (version, important,
                                         expire, last firmware versions) - the version check
  POST .../upload.php                    stores each uploaded file in the upload folder
                                         (default: <temp>/watercom-uploads), answers "SUCCESS ..."
  GET  /reverse?lat=..&lon=..            {"name": ..., "display_name": ...} built from the position

Start:  python3 stubs/server/server.py [port] [upload folder]
Point the program at it in the common ini (%PUBLIC%\\JALNOLIN\\WaterCom\\<program>.ini):
  [UPDATE] SetupXmlUrls=http://127.0.0.1:8020/WaterCom/
  [UPDATE] UploadUrl=http://127.0.0.1:8020/WaterCom/upload/upload.php
  [MAPS]   GeoCodingUrl=http://127.0.0.1:8020/reverse
"""
import email
import email.policy
import json
import os
import sys
import tempfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

HERE = os.path.dirname(os.path.abspath(__file__))
PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8020
UPLOADS = sys.argv[2] if len(sys.argv) > 2 else os.path.join(tempfile.gettempdir(), "watercom-uploads")


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, content_type):
        data = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urlparse(self.path)
        if url.path.endswith("/Setup.Jalnolin.WaterCom.xml"):
            with open(os.path.join(HERE, "Setup.Jalnolin.WaterCom.xml"), encoding="utf-8") as f:
                self.answer(200, f.read(), "text/xml; charset=utf-8")
        elif url.path.endswith("/reverse"):
            query = parse_qs(url.query)
            lat, lon = query.get("lat", ["0"])[0], query.get("lon", ["0"])[0]
            self.answer(200, json.dumps({"name": f"Position {lat} {lon}",
                                         "display_name": f"Position {lat} {lon}, Stand-in Street 1, 12345 Testtown"}),
                        "application/json; charset=utf-8")
        else:
            self.answer(404, "not found", "text/plain")

    def do_POST(self):
        if not urlparse(self.path).path.endswith("/upload.php"):
            return self.answer(404, "not found", "text/plain")
        body = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        message = email.message_from_bytes(b"Content-Type: " + self.headers["Content-Type"].encode() + b"\r\n\r\n" + body,
                                           policy=email.policy.HTTP)
        os.makedirs(UPLOADS, exist_ok=True)
        stored = []
        for part in message.iter_parts():
            name = part.get_filename()
            if name:
                with open(os.path.join(UPLOADS, os.path.basename(name)), "wb") as f:
                    f.write(part.get_payload(decode=True))
                stored.append(os.path.basename(name))
        if stored:
            self.answer(200, "SUCCESS " + " ".join(stored), "text/plain")
        else:
            self.answer(200, "ERROR no file", "text/plain")


if __name__ == "__main__":
    print(f"vendor server stand-in on http://127.0.0.1:{PORT}/ (uploads to {UPLOADS})")
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
