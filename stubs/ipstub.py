# Stand-in for the what-is-my-IP page: answers each GET with the caller's address, as plain text.
# Usage: python3 stubs/ipstub.py [port]   (default 8071, on 127.0.0.1)
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        body = self.client_address[0].encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8071), Handler).serve_forever()
