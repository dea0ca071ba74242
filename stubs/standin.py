# Shared by the HTTP stand-ins of this folder: a JSON server on 127.0.0.1 whose routes are (method, regex) -> handler.
import json, re, sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def serve(port, routes):
    class Handler(BaseHTTPRequestHandler):
        def _handle(self, method):
            body = json.loads(self._read_body() or b"null")
            for (verb, pattern), handler in routes.items():
                match = re.fullmatch(pattern, self.path.split("?")[0])
                if verb == method and match:
                    status, answer = handler(self, body, *match.groups())
                    break
            else:
                status, answer = 404, {"error": "NOT_FOUND"}
            data = json.dumps(answer).encode()
            self.send_response(status)
            self.send_header("Content-Type", "application/json")
            self.send_header("Content-Length", str(len(data)))
            self.send_header("Connection", "close")
            self.end_headers()
            self.wfile.write(data)

        def _read_body(self):
            if self.headers.get("Transfer-Encoding", "").lower() != "chunked":
                return self.rfile.read(int(self.headers.get("Content-Length") or 0))
            data = b""
            while True:
                size = int(self.rfile.readline().strip(), 16)
                data += self.rfile.read(size)
                self.rfile.readline()
                if size == 0:
                    return data

        def do_GET(self):
            self._handle("GET")

        def do_POST(self):
            self._handle("POST")

        def log_message(self, *args):
            sys.stderr.write("%s %s\n" % (self.command, self.path))

    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
