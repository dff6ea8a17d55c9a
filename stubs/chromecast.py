#!/usr/bin/env python3
"""Chromecast stand-in: a plain stand-in for a Cast device, not a device. It speaks the Cast
protocol (TLS on port 8009, length-prefixed protobuf CastMessages, JSON payloads) on a loopback
address, runs one receiver app at a time and prints one line for each request it is given.

Usage: chromecast.py [address]   (default 127.0.0.1)
"""
import json, os, socket, ssl, struct, subprocess, sys, tempfile, threading, uuid

NS = 'urn:x-cast:com.google.cast.'
state = {'app': None}
lock = threading.Lock()


def varint(n):
    out = b''
    while True:
        out += bytes([(n & 0x7F) | (0x80 if n > 0x7F else 0)])
        n >>= 7
        if not n:
            return out


def encode(source, destination, namespace, payload):
    """A CastMessage: fields 1-6 in order; numbers as varints, texts length-delimited."""
    out = b''
    for number, value in enumerate([0, source, destination, namespace, 0, payload], 1):
        if isinstance(value, int):
            out += varint(number << 3) + varint(value)
        else:
            data = value.encode()
            out += varint(number << 3 | 2) + varint(len(data)) + data
    return out


def decode(data):
    fields, i = {}, 0
    while i < len(data):
        key, i = read_varint(data, i)
        if key & 7 == 0:
            fields[key >> 3], i = read_varint(data, i)
        else:
            size, i = read_varint(data, i)
            fields[key >> 3], i = data[i:i + size].decode(), i + size
    return fields


def read_varint(data, i):
    n = shift = 0
    while True:
        n |= (data[i] & 0x7F) << shift
        shift += 7
        i += 1
        if data[i - 1] < 0x80:
            return n, i


def status(request_id):
    app = state['app']
    return {'type': 'RECEIVER_STATUS', 'requestId': request_id,
            'status': {'applications': [app]} if app else {}}


def handle(message, send):
    sender, target, namespace = message.get(2), message.get(3), message.get(4)
    payload = json.loads(message.get(6, '{}'))
    kind, request_id = payload.get('type'), payload.get('requestId', 0)
    reply = lambda answer: send(target, sender, namespace, answer)
    with lock:
        if kind == 'PING':
            reply({'type': 'PONG'})
        elif kind == 'PONG':
            print('PONG', flush=True)
        elif kind in ('CONNECT', 'CLOSE'):
            print(kind, target, flush=True)
            if kind == 'CONNECT' and target == 'receiver-0':
                send(target, sender, NS + 'tp.heartbeat', {'type': 'PING'})
        elif kind == 'GET_STATUS':
            print(kind, flush=True)
            reply(status(request_id))
        elif kind == 'LAUNCH':
            print(kind, payload['appId'], flush=True)
            state['app'] = {'appId': payload['appId'], 'displayName': 'Dashboard',
                            'sessionId': str(uuid.uuid4()), 'transportId': 'web-1'}
            reply(status(request_id))
        elif kind == 'STOP':
            print(kind, flush=True)
            if state['app'] and state['app']['sessionId'] == payload.get('sessionId'):
                state['app'] = None
            reply(status(request_id))
        elif kind == 'LOAD':
            media = payload['media']
            print(kind, media['contentId'], media['contentType'], flush=True)
            reply({'type': 'MEDIA_STATUS', 'requestId': request_id, 'status': [
                {'mediaSessionId': 1, 'playerState': 'PLAYING', 'media': media}]})
        else:
            print('UNKNOWN', namespace, kind, flush=True)


def serve(connection, context):
    try:
        stream = context.wrap_socket(connection, server_side=True)
    except (ssl.SSLError, OSError):
        connection.close()
        return

    def send(source, destination, namespace, payload):
        data = encode(source, destination, namespace, json.dumps(payload))
        stream.sendall(struct.pack('>I', len(data)) + data)

    def read(size):
        data = b''
        while len(data) < size:
            chunk = stream.recv(size - len(data))
            if not chunk:
                raise EOFError
            data += chunk
        return data

    try:
        while True:
            handle(decode(read(struct.unpack('>I', read(4))[0])), send)
    except (EOFError, OSError, ValueError):
        pass
    finally:
        stream.close()


def main():
    address = sys.argv[1] if len(sys.argv) > 1 else '127.0.0.1'
    folder = tempfile.mkdtemp()
    cert, key = os.path.join(folder, 'cert.pem'), os.path.join(folder, 'key.pem')
    subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '1',
                    '-subj', '/CN=Chromecast stand-in', '-keyout', key, '-out', cert],
                   check=True, capture_output=True)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    listener = socket.create_server((address, 8009))
    print('Chromecast stand-in listening on', address + ':8009', flush=True)
    while True:
        connection, _ = listener.accept()
        threading.Thread(target=serve, args=(connection, context), daemon=True).start()


if __name__ == '__main__':
    main()
