"""Stands in for Amazon S3 (*.amazonaws.com): hands each request, with its Host header, signature
and body unchanged, to moto_server at MOTO_ENDPOINT (default http://127.0.0.1:5000), which does
S3's work and checks the signature, and streams moto's answer back."""
import http.client
import os
from urllib.parse import urlsplit

from . import host

MOTO = urlsplit(os.environ.get("MOTO_ENDPOINT", "http://127.0.0.1:5000"))
HOP_BY_HOP = {"connection", "keep-alive", "proxy-connection", "proxy-authorization", "te", "trailer",
              "transfer-encoding", "upgrade", "expect", "content-length"}


@host("amazonaws.com", "*.amazonaws.com")
def forward(request):
    connection = http.client.HTTPConnection(MOTO.hostname, MOTO.port, timeout=120)
    headers = [(k, v) for k, v in request.headers.items() if k.lower() not in HOP_BY_HOP]
    connection.putrequest(request.method, request.path, skip_host=True, skip_accept_encoding=True)
    for k, v in headers:
        connection.putheader(k, v)
    if request.body or request.method not in ("GET", "HEAD", "DELETE"):
        connection.putheader("Content-Length", str(len(request.body)))
    connection.endheaders(request.body or None)
    response = connection.getresponse()
    answer = [(k, v) for k, v in response.getheaders() if k.lower() not in HOP_BY_HOP]
    length = response.getheader("Content-Length")
    if length is not None and response.getheader("Transfer-Encoding") is None:
        answer.append(("Content-Length", length))
    return response.status, answer, _stream(response, connection)


def _stream(response, connection):
    try:
        while True:
            chunk = response.read(65536)
            if not chunk:
                break
            yield chunk
    finally:
        connection.close()
