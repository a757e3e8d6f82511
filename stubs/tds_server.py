#!/usr/bin/env python3
"""Stand-in for SQL Server: a small TDS server on 127.0.0.1. It answers PRELOGIN with encryption
NOT_SUP (so the client sends its login in clear), accepts any LOGIN7, and for each RPC request
(a stored procedure call) appends one JSON line {"procedure": ..., "parameters": {...}} to the
calls file, then answers RETURNSTATUS 0 and DONEPROC. It runs no SQL.
Usage: python3 stubs/tds_server.py PORT CALLS_FILE
"""
import json
import socketserver
import struct
import sys

PRELOGIN, LOGIN7, RPC, SQL_BATCH, TABULAR = 0x12, 0x10, 0x03, 0x01, 0x04


def packet(data, kind=TABULAR):
    return struct.pack(">BBHHBB", kind, 0x01, len(data) + 8, 0, 1, 0) + data


def done(token, status=0, command=0):
    return struct.pack("<BHHQ", token, status, command, 0)


def prelogin_answer():
    options = [(0x00, bytes([16, 0, 0, 0, 0, 0])), (0x01, b"\x02"), (0x02, b"\x00"), (0x03, b""), (0x04, b"\x00")]
    offset, head, body = len(options) * 5 + 1, b"", b""
    for token, value in options:
        head += struct.pack(">BHH", token, offset + len(body), len(value))
        body += value
    return head + b"\xff" + body


def login_answer():
    """ENVCHANGE with the default collation (the client needs it to send strings), LOGINACK, DONE."""
    name = "TDS stand-in".encode("utf-16-le")
    ack = bytes([1]) + bytes([0x74, 0, 0, 4]) + bytes([len(name) // 2]) + name + bytes([16, 0, 0, 0])
    collation = bytes([7, 5]) + bytes([0x09, 0x04, 0xD0, 0x00, 0x34]) + bytes([0])  # SQL_Latin1_General_CP1_CI_AS
    return (struct.pack("<BH", 0xE3, len(collation)) + collation
            + struct.pack("<BH", 0xAD, len(ack)) + ack + done(0xFD))


class Reader:
    def __init__(self, data):
        self.data, self.pos = data, 0

    def take(self, size):
        chunk = self.data[self.pos:self.pos + size]
        self.pos += size
        return chunk

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))[0]

    def text(self, chars):
        return self.take(chars * 2).decode("utf-16-le")

    def value(self):
        """Reads one parameter's TYPE_INFO and value; supports the integer, bit and string types."""
        kind = self.unpack("<B")
        if kind in (0x26, 0x68):  # INTN, BITN
            self.take(1)
            size = self.unpack("<B")
            return int.from_bytes(self.take(size), "little", signed=True) if size else None
        if kind in (0x38, 0x7F, 0x32):  # INT4, INT8, BIT
            size = {0x38: 4, 0x7F: 8, 0x32: 1}[kind]
            return int.from_bytes(self.take(size), "little", signed=True)
        if kind in (0xE7, 0xA7, 0xEF, 0xAF):  # NVARCHAR, VARCHAR, NCHAR, CHAR
            max_size = self.unpack("<H")
            self.take(5)  # collation
            encoding = "utf-16-le" if kind in (0xE7, 0xEF) else "latin-1"
            if max_size == 0xFFFF:  # PLP: total length, then chunks ending with a zero-length one
                if self.unpack("<Q") == 0xFFFFFFFFFFFFFFFF:
                    return None
                raw = b""
                while True:
                    size = self.unpack("<I")
                    if size == 0:
                        return raw.decode(encoding)
                    raw += self.take(size)
            size = self.unpack("<H")
            return None if size == 0xFFFF else self.take(size).decode(encoding)
        raise ValueError("unsupported parameter type 0x%02x" % kind)


def read_rpc(data):
    reader = Reader(data)
    reader.take(reader.unpack("<I") - 4)  # ALL_HEADERS
    name_length = reader.unpack("<H")
    procedure = "#%d" % reader.unpack("<H") if name_length == 0xFFFF else reader.text(name_length)
    reader.take(2)  # option flags
    parameters = {}
    while reader.pos < len(data):
        name = reader.text(reader.unpack("<B"))
        reader.take(1)  # status flags
        parameters[name] = reader.value()
    return {"procedure": procedure, "parameters": parameters}


class Handler(socketserver.BaseRequestHandler):
    def message(self):
        kind, data = None, b""
        while True:
            header = self.receive(8)
            if not header:
                return None, None
            kind, status, length = struct.unpack(">BBH", header[:4])
            data += self.receive(length - 8)
            if status & 0x01:
                return kind, data

    def receive(self, size):
        data = b""
        while len(data) < size:
            chunk = self.request.recv(size - len(data))
            if not chunk:
                return b""
            data += chunk
        return data

    def handle(self):
        while True:
            kind, data = self.message()
            if kind is None:
                return
            if kind == PRELOGIN:
                self.request.sendall(packet(prelogin_answer()))
            elif kind == LOGIN7:
                self.request.sendall(packet(login_answer()))
            elif kind == RPC:
                with open(CALLS, "a") as calls:
                    calls.write(json.dumps(read_rpc(data)) + "\n")
                self.request.sendall(packet(struct.pack("<Bi", 0x79, 0) + done(0xFE, 0, 0xE0)))
            else:
                self.request.sendall(packet(done(0xFD)))


if __name__ == "__main__":
    PORT, CALLS = int(sys.argv[1]), sys.argv[2]
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer(("127.0.0.1", PORT), Handler).serve_forever()
