# Stand-in for the store's SQL Server (database mivino), not SQL Server itself: it speaks just
# enough TDS for Mono's SqlClient (PRELOGIN without encryption or MARS, LOGIN7, SQL batches and
# RPC sp_executesql with NVARCHAR, integer and NULL parameters) and runs each statement for real
# on a SQLite file made from db/mivino.sql. The answer is the row count, or an error token when
# SQLite refuses the statement.
# Usage: python3 stubs/sqlserver.py PORT DATABASE_FILE
import os
import socketserver
import sqlite3
import struct
import sys

SCHEMA = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'db', 'mivino.sql')


def b_varchar(text):
    return bytes([len(text)]) + text.encode('utf-16-le')


def env_change(kind, new, old):
    body = bytes([kind]) + new + old
    return b'\xe3' + struct.pack('<H', len(body)) + body


def done(token, status, count):
    return bytes([token]) + struct.pack('<HHQ', status, 0, count)


def error(message):
    body = struct.pack('<iBB', 50000, 1, 16) + struct.pack('<H', len(message)) + message.encode('utf-16-le')
    body += b_varchar('stubs') + b_varchar('') + struct.pack('<i', 1)
    return b'\xaa' + struct.pack('<H', len(body)) + body


class Reader:
    def __init__(self, data, offset):
        self.data, self.offset = data, offset

    def take(self, size):
        part = self.data[self.offset:self.offset + size]
        self.offset += size
        return part

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))[0]

    def value(self):
        kind = self.unpack('B')
        if kind == 0x26:  # INTN: tinyint, smallint, int, bigint
            self.take(1)
            size = self.unpack('B')
            return int.from_bytes(self.take(size), 'little', signed=True) if size else None
        if kind == 0xE7:  # NVARCHAR
            max_size = self.unpack('<H')
            self.take(5)  # collation
            if max_size == 0xFFFF:  # nvarchar(max), sent in chunks
                if self.unpack('<Q') == 0xFFFFFFFFFFFFFFFF:
                    return None
                text = b''
                size = self.unpack('<I')
                while size:
                    text += self.take(size)
                    size = self.unpack('<I')
                return text.decode('utf-16-le')
            size = self.unpack('<H')
            return None if size == 0xFFFF else self.take(size).decode('utf-16-le')
        raise ValueError('parameter type 0x%02X is not supported' % kind)


class Session(socketserver.BaseRequestHandler):
    def receive(self):
        kind, payload = None, b''
        while True:
            header = self.read(8)
            if len(header) < 8:
                return None, None
            kind, status, length = struct.unpack('>BBH', header[:4])
            payload += self.read(length - 8)
            if status & 1:
                return kind, payload

    def read(self, size):
        data = b''
        while len(data) < size:
            part = self.request.recv(size - len(data))
            if not part:
                break
            data += part
        return data

    def send(self, payload):
        self.request.sendall(struct.pack('>BBHHBB', 4, 1, len(payload) + 8, 0, 1, 0) + payload)

    def execute(self, sql, parameters, final):
        try:
            count = max(self.database.execute(sql, parameters).rowcount, 0)
            return done(final, 0x10, count)
        except (sqlite3.Error, ValueError) as fault:
            return error(str(fault)) + done(final, 0x02, 0)

    def handle(self):
        self.database = sqlite3.connect(self.server.path, isolation_level=None)
        while True:
            kind, payload = self.receive()
            if kind is None:
                break
            if kind == 0x12:  # PRELOGIN: version, encryption not supported, no instance, MARS off
                options = [(0, b'\x0f\x00\x07\xd0\x00\x00'), (1, b'\x02'), (2, b'\x00'), (4, b'\x00')]
                offset, head, body = len(options) * 5 + 1, b'', b''
                for token, data in options:
                    head += struct.pack('>BHH', token, offset + len(body), len(data))
                    body += data
                self.send(head + b'\xff' + body)
            elif kind == 0x10:  # LOGIN7: any login is accepted
                ack = b'\x01\x74\x00\x00\x04' + b_varchar('stubs') + b'\x0f\x00\x07\xd0'
                self.send(env_change(1, b_varchar('mivino'), b_varchar('master'))
                          + env_change(7, b'\x05\x09\x04\xd0\x00\x34', b'\x00')
                          + env_change(4, b_varchar('4096'), b_varchar('4096'))
                          + b'\xad' + struct.pack('<H', len(ack)) + ack + done(0xFD, 0, 0))
            elif kind == 0x01:  # SQL batch, after ALL_HEADERS
                start = struct.unpack('<I', payload[:4])[0]
                self.send(self.execute(payload[start:].decode('utf-16-le'), {}, 0xFD))
            elif kind == 0x03:  # RPC: sp_executesql @stmt, @params, then the named values
                reader = Reader(payload, struct.unpack('<I', payload[:4])[0])
                name_size = reader.unpack('<H')
                reader.take(2 if name_size == 0xFFFF else name_size * 2)
                reader.take(2)
                values = []
                try:
                    while reader.offset < len(payload):
                        name = reader.take(reader.unpack('B') * 2).decode('utf-16-le')
                        reader.take(1)
                        values.append((name.lstrip('@'), reader.value()))
                    answer = self.execute(values[0][1], dict(values[2:]), 0xFE)
                except ValueError as fault:
                    answer = error(str(fault)) + done(0xFE, 0x02, 0)
                self.send(answer)
        self.database.close()


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == '__main__':
    port, path = int(sys.argv[1]), sys.argv[2]
    if not os.path.exists(path):
        with sqlite3.connect(path) as database, open(SCHEMA) as schema:
            database.executescript(schema.read())
    server = Server(('127.0.0.1', port), Session)
    server.path = path
    server.serve_forever()
