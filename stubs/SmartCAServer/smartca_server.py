#!/usr/bin/env python3
"""Stand-in for the cloud signing service that PrivoRio.SmartCA.SmartCAAPI calls (the real one
can't be had). At start it makes its own RSA key and self-signed certificate for one user (with
openssl), then answers on 127.0.0.1, in the JSON shapes of SmartCAModel:
  POST .../v1/get-certificate           {user_id, serial_number}      -> ResGetCert
  POST .../v1/sign                      {user_id, serial_number, sign_files[{data_to_be_signed}]}
                                        -> ResSign, real RSA PKCS#1 v1.5 signatures over the hashes
  POST .../v1/get-transactions-status?transaction_id=...               -> ResStatus
Errors (unknown user, certificate or transaction; bad hash) answer HTTP 200 with data null and a
message. Prints "listening on http://127.0.0.1:PORT/" once ready.
Usage: python3 smartca_server.py [--port 0] [--user user01] [--lifetime SECONDS]"""
import argparse, base64, json, os, subprocess, tempfile, threading, uuid
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlparse, parse_qs

DIGESTS = {20: "sha1", 32: "sha256", 48: "sha384", 64: "sha512"}


def openssl(*args, data=None):
    return subprocess.run(["openssl", *args], input=data, capture_output=True, check=True).stdout


class Service:
    def __init__(self, user):
        self.user = user
        self.dir = tempfile.mkdtemp(prefix="smartca-")
        self.key = os.path.join(self.dir, "key.pem")
        cert = os.path.join(self.dir, "cert.pem")
        openssl("req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", self.key, "-out", cert,
                "-days", "365", "-subj", "/CN=%s/O=SmartCA stand-in" % user)
        info = openssl("x509", "-in", cert, "-noout", "-serial", "-subject", "-startdate", "-enddate",
                       "-nameopt", "RFC2253").decode().splitlines()
        fields = dict(line.split("=", 1) for line in info)
        self.cert = {
            "serial_number": fields["serial"].upper(),
            "cert_subject": fields["subject"],
            "cert_valid_from": fields["notBefore"],
            "cert_valid_to": fields["notAfter"],
            "cert_data": base64.b64encode(openssl("x509", "-in", cert, "-outform", "DER")).decode(),
        }
        self.transactions = {}

    def find_cert(self, req):
        if req.get("user_id") != self.user:
            return None, "user not found"
        serial = req.get("serial_number") or ""
        if serial and serial.upper() != self.cert["serial_number"]:
            return None, "certificate not found"
        return self.cert, None

    def get_certificate(self, req, query):
        cert, err = self.find_cert(req)
        return err, cert and {"user_certificates": [cert]}

    def sign(self, req, query):
        cert, err = self.find_cert(req)
        if err:
            return err, None
        signatures = []
        for item in req.get("sign_files") or []:
            digest = base64.b64decode(item.get("data_to_be_signed") or "")
            if len(digest) not in DIGESTS:
                return "data_to_be_signed is not a SHA-1/256/384/512 hash", None
            sig = openssl("pkeyutl", "-sign", "-inkey", self.key, "-pkeyopt",
                          "digest:" + DIGESTS[len(digest)], data=digest)
            signatures.append(base64.b64encode(sig).decode())
        if not signatures:
            return "sign_files is empty", None
        data = {"transaction_id": req.get("transaction_id") or str(uuid.uuid4()), "signatures": signatures}
        self.transactions[data["transaction_id"]] = data
        return None, data

    def get_transactions_status(self, req, query):
        data = self.transactions.get((query.get("transaction_id") or [""])[0])
        return (None, data) if data else ("transaction not found", None)


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        url = urlparse(self.path)
        name = url.path.rstrip("/").rsplit("/v1/", 1)[-1].replace("-", "_")
        try:
            req = json.loads(self.rfile.read(int(self.headers.get("Content-Length") or 0)) or b"{}")
        except ValueError:
            return self.answer(400, {"status_code": 400, "message": "bad json", "data": None})
        if name not in ("get_certificate", "sign", "get_transactions_status"):
            return self.answer(404, {"status_code": 404, "message": "not found", "data": None})
        err, data = getattr(self.server.service, name)(req, parse_qs(url.query))
        self.answer(200, {"status_code": 400 if err else 200, "message": err or "SUCCESS", "data": data})

    def answer(self, code, body):
        raw = json.dumps(body).encode()
        self.send_response(code)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(raw)))
        self.end_headers()
        self.wfile.write(raw)

    def log_message(self, *args):
        pass


def main():
    ap = argparse.ArgumentParser()
    ap.add_argument("--port", type=int, default=0)
    ap.add_argument("--user", default="user01")
    ap.add_argument("--lifetime", type=float, default=0, help="exit after this many seconds (0: never)")
    args = ap.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.service = Service(args.user)
    if args.lifetime:
        threading.Timer(args.lifetime, os._exit, [0]).start()
    print("listening on http://127.0.0.1:%d/" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
