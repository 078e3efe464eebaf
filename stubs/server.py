#!/usr/bin/env python3
"""Replacement for the tracking server and the map servers that Form1 talks to, reached as an HTTP
proxy (http_proxy=http://127.0.0.1:PORT), so the program's addresses stay as written.

  mobid.asp?IMEI=...        the object id registered for the IMEI in devices.txt, or nothing
  mobupis.asp?idObjekta=... stores one track point in the received file and replies nothing,
                            or replies a short error text
  maps/geo?q=LAT,LON        the nearest place of places.txt, as the geocoder's XML
  staticmap?size=WxH        a plain image of that size (stand-in for a map renderer)

Usage: python3 stubs/server.py [PORT] [RECEIVED_FILE]   (defaults 8642, stubs/received.txt)
"""
import math, os, struct, sys, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
POINT_FIELDS = ["sat_time", "lat", "lon", "alt", "angle", "brSat", "speed", "din1", "eventIO"]


def read_rows(name):
    with open(os.path.join(HERE, name), encoding="utf-8") as f:
        return [l.split(None, 2) for l in f if l.strip() and not l.startswith("#")]


DEVICES = {imei: oid.strip() for imei, oid in read_rows("devices.txt")}
PLACES = [(float(lat), float(lon), name.strip()) for lat, lon, name in read_rows("places.txt")]
RECEIVED = os.path.abspath(sys.argv[2]) if len(sys.argv) > 2 else os.path.join(HERE, "received.txt")


def number(text):
    try:
        return math.isfinite(float(text))
    except ValueError:
        return False


def mobid(q):
    return DEVICES.get(q.get("IMEI", [""])[0], "")


def mobupis(q, query):
    if q.get("idObjekta", [""])[0] not in DEVICES.values():
        return "error: unknown idObjekta"
    for field in POINT_FIELDS:
        if len(q.get(field, [])) != 1 or not number(q[field][0]):
            return "error: " + field + " is missing or not a number"
    with open(RECEIVED, "a", encoding="utf-8") as f:
        f.write(query + "\n")
    return ""


def geocode(q):
    parts = q.get("q", [""])[0].split(",")
    if len(parts) != 2 or not all(number(p) for p in parts):
        return "<kml><Response><Status><code>601</code></Status></Response></kml>"
    lat, lon = float(parts[0]), float(parts[1])
    # Nearest by the equirectangular approximation, good enough at a town's scale.
    place = min(PLACES, key=lambda p: (p[0] - lat) ** 2 + ((p[1] - lon) * math.cos(math.radians(lat))) ** 2)
    return ("<kml><Response><name>%s,%s</name><Status><code>200</code><request>geocode</request></Status>"
            "<Placemark id=\"p1\"><address>%s</address></Placemark></Response></kml>" % (lat, lon, escape(place[2])))


def plain_png(width, height):
    row = b"\0" + b"\xe0\xe8\xf0" * width
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(row * height)) + chunk(b"IEND", b""))


class Handler(BaseHTTPRequestHandler):
    def answer(self):
        length = int(self.headers.get("Content-Length") or 0)
        if length:
            self.rfile.read(length)
        url = urlsplit(self.path)
        q = parse_qs(url.query, keep_blank_values=True)
        kind, body = "text/plain; charset=utf-8", None
        if url.path.endswith("/mobid.asp"):
            body = mobid(q)
        elif url.path.endswith("/mobupis.asp"):
            body = mobupis(q, url.query)
        elif url.path.endswith("/maps/geo"):
            kind, body = "text/xml; charset=utf-8", geocode(q)
        elif url.path.endswith("/staticmap"):
            try:
                w, h = (int(v) for v in q.get("size", [""])[0].split("x"))
                kind, body = "image/png", plain_png(w, h)
            except ValueError:
                body = None
        if body is None:
            self.send_error(404)
            return
        data = body if isinstance(body, bytes) else body.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    do_GET = do_POST = answer


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8642
    ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
