#!/usr/bin/env python3
"""Stands in for the internet the program reaches through its proxy setting: an HTTP proxy on
127.0.0.1 (port STUB_PORT, default 8888) that answers for the fixed hosts the code names instead of
passing requests on. Plain proxy requests (absolute URI) and CONNECT tunnels, whose TLS it ends with
a certificate for the host signed by its own CA (STUB_STATE_DIR/ca.pem, the file tests trust), are
handed by host name to the modules in hosts/; other hosts get 502. Plain requests to the server's own
address reach the test control endpoints: /_control/<name>."""
import os
import socketserver
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
import hosts  # noqa: E402
from certs import Authority  # noqa: E402


class ProxyHandler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    timeout = 120
    authority = None
    tunnel_host = None

    def do_CONNECT(self):
        name = self.path.rsplit(":", 1)[0]
        self.send_response(200, "Connection established")
        self.end_headers()
        # The same connection goes on as HTTPS to the named host, one request after another.
        self.connection = self.authority.context_for(name).wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile("rb", self.rbufsize)
        self.wfile = socketserver._SocketWriter(self.connection)
        self.tunnel_host = name
        self.close_connection = False

    def dispatch(self):
        body = self._read_body()
        if self.tunnel_host:
            scheme, name, path = "https", self.tunnel_host, self.path
        elif self.path.startswith("/"):
            scheme, name, path = "http", None, self.path
        else:
            url = urlsplit(self.path)
            scheme, name, path = url.scheme, url.hostname, (url.path or "/") + ("?" + url.query if url.query else "")
        if name is None:
            route = urlsplit(path).path
            handler = hosts.control_for(route[len("/_control/"):]) if route.startswith("/_control/") else None
        else:
            handler = hosts.handler_for(name)
        if handler is None:
            return self._reply(404 if name is None else 502, [("Content-Type", "text/plain")],
                               b"The stub server does not stand in for this.\n")
        try:
            status, headers, answer = handler(hosts.Request(self.command, scheme, name, path, self.headers, body))
        except Exception as e:  # the client gets a gateway error, not a dropped connection
            self.log_error("%s %s failed: %r", self.command, self.path, e)
            return self._reply(502, [("Content-Type", "text/plain")], repr(e).encode())
        self._reply(status, headers, answer)

    def _read_body(self):
        if "chunked" in self.headers.get("Transfer-Encoding", "").lower():
            parts = []
            while True:
                size = int(self.rfile.readline().split(b";")[0], 16)
                if size == 0:
                    while self.rfile.readline() not in (b"\r\n", b"\n", b""):
                        pass
                    return b"".join(parts)
                parts.append(self.rfile.read(size))
                self.rfile.readline()
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def _reply(self, status, headers, body):
        headers = list(headers)
        sized = any(k.lower() == "content-length" for k, _ in headers)
        if isinstance(body, bytes) and not sized:
            headers.append(("Content-Length", str(len(body))))
            sized = True
        if not sized:
            headers.append(("Transfer-Encoding", "chunked"))
        self.log_request(status)
        self.send_response_only(status)
        for k, v in headers:
            self.send_header(k, v)
        self.end_headers()
        if self.command == "HEAD" or status in (204, 304):
            getattr(body, "close", lambda: None)()  # ends a stream that sends nothing
            return
        for chunk in [body] if isinstance(body, bytes) else body:
            if chunk and not sized:
                self.wfile.write(b"%x\r\n%s\r\n" % (len(chunk), chunk))
            elif chunk:
                self.wfile.write(chunk)
        if not sized:
            self.wfile.write(b"0\r\n\r\n")


for method in ("GET", "HEAD", "POST", "PUT", "DELETE", "PATCH", "OPTIONS"):
    setattr(ProxyHandler, "do_" + method, ProxyHandler.dispatch)


def main():
    ProxyHandler.authority = Authority(os.environ.get("STUB_STATE_DIR", "/tmp/test-servers/stub"))
    hosts.load()
    server = ThreadingHTTPServer(("127.0.0.1", int(os.environ.get("STUB_PORT", "8888"))), ProxyHandler)
    server.daemon_threads = True
    print("stub server on 127.0.0.1:%d, CA %s" % (server.server_port, ProxyHandler.authority.ca_file), flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
