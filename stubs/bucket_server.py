#!/usr/bin/env python3
"""Stand-in for the cloud bucket (S3): a small HTTP server on 127.0.0.1 that stores the body of each
path-style PUT /<bucket>/<key> (aws-chunked bodies decoded) as the file <folder>/<bucket>/<key> and
answers 200 with ETag "<md5 of the body>". Point the program at it with
AWS_ENDPOINT_URL_S3=http://127.0.0.1:<port>.
Usage: python3 stubs/bucket_server.py PORT FOLDER
"""
import hashlib
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def decode_aws_chunked(raw):
    """Joins the data of '<hex size>;chunk-signature=...\\r\\n<data>\\r\\n' chunks up to the empty one."""
    body, pos = b"", 0
    while True:
        line_end = raw.index(b"\r\n", pos)
        size = int(raw[pos:line_end].split(b";")[0], 16)
        if size == 0:
            return body
        body += raw[line_end + 2:line_end + 2 + size]
        pos = line_end + 2 + size + 2


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_PUT(self):
        raw = self.rfile.read(int(self.headers.get("Content-Length", 0)))
        chunked = self.headers.get("X-Amz-Content-SHA256", "").startswith("STREAMING-") \
            or "aws-chunked" in self.headers.get("Content-Encoding", "")
        body = decode_aws_chunked(raw) if chunked else raw
        path = os.path.join(FOLDER, *self.path.split("?")[0].strip("/").split("/"))
        os.makedirs(os.path.dirname(path), exist_ok=True)
        with open(path, "wb") as f:
            f.write(body)
        self.send_response(200)
        self.send_header("ETag", '"%s"' % hashlib.md5(body).hexdigest())
        self.send_header("Content-Length", "0")
        self.end_headers()


if __name__ == "__main__":
    PORT, FOLDER = int(sys.argv[1]), sys.argv[2]
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
