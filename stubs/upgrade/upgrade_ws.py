#!/usr/bin/env python3
"""Stand-in for the upgrade web server that GalroRel's SOAP client (upgrade_ws) calls. It is not
that server: it answers is_upgradeable, fetch_upgrade and get_server_time (SOAP 1.1, document/
literal, namespace http://tempuri.org/) on 127.0.0.1 from the .ehe files in a folder. A file's
part number is on its first line ("...=<PN>"); its application version is the text of its first
record's data up to a 00 byte (a convention of the stand-ins alone).

Usage: python3 upgrade_ws.py PORT FOLDER      (URL: http://127.0.0.1:PORT/upgrade_ws.asmx)
"""
import base64, datetime, glob, os, sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

NS = '{http://tempuri.org/}'
ENV = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/'
       'soap/envelope/"><soap:Body>%s</soap:Body></soap:Envelope>')


def version(text):
    return tuple(int(p) if p.isdigit() else 0 for p in text.strip().split('.'))


def images(folder):
    """(part number, app version, bytes) of every .ehe file in the folder."""
    out = []
    for path in sorted(glob.glob(os.path.join(folder, '*.ehe'))):
        data = open(path, 'rb').read()
        lines = data.decode('ascii', 'replace').splitlines()
        rec = next((l for l in lines if l.startswith('T:')), '')
        app = bytes.fromhex(rec[10:42]).split(b'\0')[0].decode('ascii', 'replace') if len(rec) >= 42 else ''
        out.append((lines[0].split('=')[-1].strip() if lines else '', app, data))
    return out


def check(folder, part, app, fetch):
    """is_upgradeable / fetch_upgrade: the newest image for the part, if newer than app."""
    offers = sorted((i for i in images(folder) if i[0] == part), key=lambda i: version(i[1]))
    if not offers:
        return False, 'No upgrade is published for part number %s.' % part, b'', ''
    best = offers[-1]
    if version(best[1]) <= version(app):
        return False, 'Application %s is the newest for part number %s.' % (app, part), b'', best[1]
    return True, '', best[2] if fetch else b'', best[1]


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        try:
            call = ET.fromstring(body).find('{http://schemas.xmlsoap.org/soap/envelope/}Body')[0]
            name = call.tag.replace(NS, '')
            arg = lambda n: (call.findtext(NS + n) or '')
            if name == 'get_server_time':
                result = escape(datetime.datetime.now().isoformat(timespec='seconds'))
            elif name in ('is_upgradeable', 'fetch_upgrade'):
                ok, reason, data, avail = check(self.server.folder, arg('part_number'), arg('app_version'),
                                                name == 'fetch_upgrade')
                result = ('<upgradeable>%s</upgradeable><rule_id>%d</rule_id><reason>%s</reason>'
                          '<data>%s</data><available_app_version>%s</available_app_version>'
                          % ('true' if ok else 'false', 1 if ok else 0, escape(reason),
                             base64.b64encode(data).decode(), escape(avail)))
            else:
                raise ValueError('unknown method ' + name)
            reply, code = ENV % ('<%sResponse xmlns="http://tempuri.org/"><%sResult>%s</%sResult></%sResponse>'
                                 % (name, name, result, name, name)), 200
        except Exception as e:
            reply, code = ENV % ('<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s</faultstring>'
                                 '</soap:Fault>' % escape(str(e))), 500
        out = reply.encode('utf-8')
        self.send_response(code)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(out)))
        self.end_headers()
        self.wfile.write(out)


if __name__ == '__main__':
    if len(sys.argv) != 3:
        sys.exit(__doc__)
    server = ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
    server.folder = sys.argv[2]
    print('upgrade_ws stand-in on http://127.0.0.1:%s/upgrade_ws.asmx serving %s' % (sys.argv[1], sys.argv[2]), flush=True)
    server.serve_forever()
