#!/usr/bin/env python3
"""Stand-in update feed for the desktop program's update check (001 Infrastructure/Updates): stands
in for the product's web site, which serves the feed JSON and the downloads and can't be had here.

Usage: python3 stubs/update_feed.py PORT VERSION   (binds 127.0.0.1:PORT; PORT 0 picks a free one)
Prints "listening on http://127.0.0.1:<port>" once it accepts requests. Point the program at it with
the settings file key "UpdateFeedUrl": "http://127.0.0.1:<port>/version.json".

  GET /version.json      the feed in the shape Infrastructure/Updates/Model reads (any query string):
                         latest_version VERSION, release dates, changelog_url and a downloads entry
                         per platform, each pointing at /download/<file> on this server
  GET /download/<file>   a small text file standing in for the installer or package
  GET /changelog.html    a short page
Anything else gets 404.
"""

import datetime
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

VERSION = sys.argv[2] if len(sys.argv) > 2 else "99.0.0"


def feed(base):
    download = base + "/download/BaseDiff-" + VERSION
    return {
        "latest_version": VERSION,
        "release_date": datetime.date.today().isoformat(),
        "release_date_text": datetime.date.today().strftime("%d %B %Y"),
        "changelog_url": base + "/changelog.html",
        "downloads": {
            "windows": download + "-setup-x64.exe",
            "windows32": download + "-setup-x86.exe",
            "linux": download + "-amd64.deb",
            "portable_macos": download + "-portable-macos.zip",
            "portable_win64": download + "-portable-win-x64.zip",
            "portable_win32": download + "-portable-win-x86.zip",
            "portable_linux": download + "-portable-linux-x64.zip",
        },
    }


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path = self.path.split("?", 1)[0]
        base = "http://127.0.0.1:%d" % self.server.server_address[1]
        if path == "/version.json":
            self.answer(200, "application/json", json.dumps(feed(base), indent=2).encode())
        elif path.startswith("/download/") and len(path) > len("/download/"):
            self.answer(200, "application/octet-stream", ("stand-in download %s of BaseDiff %s\n" % (path[10:], VERSION)).encode())
        elif path == "/changelog.html":
            self.answer(200, "text/html", ("<html><body><h1>BaseDiff %s</h1><p>Stand-in changelog.</p></body></html>" % VERSION).encode())
        else:
            self.answer(404, "text/plain", b"not found\n")

    def answer(self, status, content_type, body):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        sys.stderr.write("%s\n" % (format % args))


if __name__ == "__main__":
    server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 0), Handler)
    print("listening on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()
