#!/usr/bin/env python3
"""STAND-IN for the static-map web service the waypoint editor downloads its maps from
(http://maps.google.com/staticmap?center=LAT,LON&zoom=Z&size=WxH&maptype=...).

The program's web requests reach it as an HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the
request line carries the absolute URL. Every GET is answered with a PNG of the requested size
(default 400x400): a plain land-like background, a light grid, a mark at the center and the
zoom and center written in small pixel digits.
Usage: mapserver.py [PORT]   (default $MAPSERVER_PORT or 8089; binds 127.0.0.1)
"""
import math
import os
import struct
import sys
import zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

# 3x5 pixel glyphs, rows top to bottom, 3 bits per row.
FONT = {'0': '75557', '1': '26227', '2': '71747', '3': '71717', '4': '55711', '5': '74717',
        '6': '74757', '7': '71111', '8': '75757', '9': '75717', '.': '00002', ',': '00024',
        '-': '00700', 'Z': '71247', ' ': '00000'}
# Two land colours per map type; the background blends between them.
COLOURS = {'satellite': ((62, 90, 55), (120, 110, 80)), 'hybrid': ((62, 90, 55), (120, 110, 80)),
           'terrain': ((196, 214, 168), (226, 218, 190))}
ROADMAP = ((236, 232, 214), (205, 226, 190))


def png(width, height, pixels):
    """Encodes RGB rows (a bytearray of width*height*3) as a PNG."""
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    stride = width * 3
    raw = b''.join(b'\0' + bytes(pixels[y * stride:(y + 1) * stride]) for y in range(height))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 2, 0, 0, 0)) +
            chunk(b'IDAT', zlib.compress(raw, 6)) + chunk(b'IEND', b''))


def draw_map(width, height, lat, lon, zoom, maptype):
    px = bytearray(width * height * 3)
    base, other = COLOURS.get(maptype, ROADMAP)
    # Land-like patches in 16-pixel blocks, placed by world position so that maps of nearby
    # centers and of different zooms differ.
    scale = 2 ** zoom / 360.0 * 256
    wx, wy = lon * scale, math.degrees(math.log(math.tan(math.radians(45 + lat / 2)))) * scale
    for by in range(0, height, 16):
        row = bytearray()
        for bx in range(0, width, 16):
            x, y = (wx + bx - width / 2) / 97.0, (wy - by + height / 2) / 83.0
            v = (math.sin(x) + math.sin(y * 1.3) + math.sin((x + y) * 0.7) + 3) / 6
            color = bytes(int(a + (b - a) * v) for a, b in zip(base, other))
            row += color * min(16, width - bx)
        for y in range(by, min(by + 16, height)):
            px[y * width * 3:(y + 1) * width * 3] = row
    light = bytes(min(255, c + 25) for c in base)
    for y in range(0, height, 50):                  # the grid
        px[y * width * 3:(y + 1) * width * 3] = light * width
    for y in range(height):
        for x in range(0, width, 50):
            px[(y * width + x) * 3:(y * width + x) * 3 + 3] = light

    def dot(x, y, color):
        if 0 <= x < width and 0 <= y < height:
            px[(y * width + x) * 3:(y * width + x) * 3 + 3] = color

    for d in range(-8, 9):                          # the center
        for w in (-1, 0, 1):
            dot(width // 2 + d, height // 2 + w, b'\xd0\x20\x20')
            dot(width // 2 + w, height // 2 + d, b'\xd0\x20\x20')

    ink = b'\x20\x20\x20' if sum(base) > 400 else b'\xf0\xf0\xf0'

    def text(x0, y0, s):
        for n, ch in enumerate(s):
            for row, bits in enumerate(FONT.get(ch, '00000')):
                for col in range(3):
                    if int(bits) >> (2 - col) & 1:
                        for dx in range(2):
                            for dy in range(2):
                                dot(x0 + n * 8 + col * 2 + dx, y0 + row * 2 + dy, ink)

    text(6, 6, 'Z%d' % zoom)
    text(6, 20, '%.6f,%.6f' % (lat, lon))
    return png(width, height, px)


class Handler(BaseHTTPRequestHandler):
    def do_GET(self, body=True):
        query = parse_qs(urlsplit(self.path).query)
        try:
            lat, lon = (float(v) for v in query.get('center', ['0,0'])[0].split(',')[:2])
        except ValueError:
            lat, lon = 0.0, 0.0
        try:
            size = query.get('size', ['400x400'])[0].split('x')
            width, height = (max(1, min(2048, int(v))) for v in size[:2])
        except ValueError:
            width, height = 400, 400
        try:
            zoom = int(query.get('zoom', ['10'])[0])
        except ValueError:
            zoom = 10
        image = draw_map(width, height, max(-85.0, min(85.0, lat)), lon, max(0, min(21, zoom)),
                         query.get('maptype', ['roadmap'])[0])
        self.send_response(200)
        self.send_header('Content-Type', 'image/png')
        self.send_header('Content-Length', str(len(image)))
        self.send_header('Connection', 'close')
        self.end_headers()
        if body:
            self.wfile.write(image)

    def do_HEAD(self):
        self.do_GET(body=False)

    def log_message(self, fmt, *args):
        pass


if __name__ == '__main__':
    port = int(sys.argv[1] if len(sys.argv) > 1 else os.environ.get('MAPSERVER_PORT', '8089'))
    server = ThreadingHTTPServer(('127.0.0.1', port), Handler)
    print('mapserver ready on 127.0.0.1:%d' % port, flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
