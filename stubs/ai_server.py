#!/usr/bin/env python3
"""Stand-in AI server for the AI assist (004 AiAssist): stands in for the Ollama chat API and the
OpenAI-style chat completions API used by OpenAI and Kimi (Moonshot), which can't be had here.
It runs no model.

Usage: python3 stubs/ai_server.py PORT      (binds 127.0.0.1:PORT; PORT 0 picks a free one)
Prints "listening on http://127.0.0.1:<port>" once it accepts requests. Point a client at it by
setting AiChatOptions.BaseUrl to http://127.0.0.1:<port>.

Endpoints:
  POST /api/chat              Ollama: {"model","stream":false,"messages":[...]}
                              -> {"model",..., "message":{"role":"assistant","content":...},"done":true}
  POST /v1/chat/completions   OpenAI/Kimi: "Authorization: Bearer <key>", {"model","temperature","messages"}
                              -> {"choices":[{"index":0,"message":{"role":"assistant","content":...}}]}
A request it can't take (bad JSON, no messages, missing key on /v1) gets 400/401 with a JSON error
body; any other path gets 404 with a JSON error body.

Answers are built plainly from the request:
  - a translation request (the last user message holds a "SOURCE SQL" section followed by
    "RESPONSE INSTRUCTIONS") gets that SQL back unchanged in one ```sql fence;
  - any other request gets "You said: <last user message>" followed by the roles of all messages
    received, e.g. "(roles: system,user,assistant,user)";
  - the model name "empty" gets an empty content.
"""

import json
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

SOURCE_SQL = re.compile(r"SOURCE SQL[^\n]*\n(?P<sql>.*?)\r?\n\s*RESPONSE INSTRUCTIONS", re.DOTALL)


def build_answer(model, messages):
    if model == "empty":
        return ""
    last_user = next((m.get("content") or "" for m in reversed(messages) if m.get("role") == "user"), "")
    match = SOURCE_SQL.search(last_user)
    if match:
        return "Ai.Message: translated by the stand-in.\n```sql\n" + match.group("sql").strip() + "\n```"
    roles = ",".join(str(m.get("role")) for m in messages)
    return "You said: " + last_user.strip() + " (roles: " + roles + ")"


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def send_json(self, status, payload):
        body = json.dumps(payload).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def fail(self, status, message):
        self.send_json(status, {"error": {"message": message}})

    def do_POST(self):
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length)
        if self.path not in ("/api/chat", "/v1/chat/completions"):
            self.fail(404, "unknown path " + self.path)
            return
        if self.path == "/v1/chat/completions":
            auth = self.headers.get("Authorization") or ""
            if not auth.startswith("Bearer ") or not auth[len("Bearer "):].strip():
                self.fail(401, "missing API key")
                return
        try:
            request = json.loads(raw or b"{}")
        except ValueError:
            self.fail(400, "body is not JSON")
            return
        messages = request.get("messages") if isinstance(request, dict) else None
        if not isinstance(messages, list) or not messages:
            self.fail(400, "no messages")
            return
        model = request.get("model")
        answer = build_answer(model, messages)
        if self.path == "/api/chat":
            self.send_json(200, {"model": model, "message": {"role": "assistant", "content": answer}, "done": True})
        else:
            self.send_json(200, {"object": "chat.completion", "model": model,
                                 "choices": [{"index": 0, "message": {"role": "assistant", "content": answer},
                                              "finish_reason": "stop"}]})

    def log_message(self, format, *args):
        pass


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 0
    server = ThreadingHTTPServer(("127.0.0.1", port), Handler)
    print("listening on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
