"""Stands in for the public certificate authorities that sign the real hosts' certificates: a CA of
its own, made on first start in the state folder, signs one certificate per host the proxy serves."""
import datetime
import os
import ssl
import threading

from cryptography import x509
from cryptography.hazmat.primitives import hashes, serialization
from cryptography.hazmat.primitives.asymmetric import rsa
from cryptography.x509.oid import ExtendedKeyUsageOID, NameOID


class Authority:
    def __init__(self, state_dir):
        self.dir = state_dir
        os.makedirs(os.path.join(state_dir, "hosts"), exist_ok=True)
        self.ca_file = os.path.join(state_dir, "ca.pem")
        self._key = self._load_key("ca.key")
        if os.path.exists(self.ca_file):
            with open(self.ca_file, "rb") as f:
                self._ca = x509.load_pem_x509_certificate(f.read())
        else:
            name = x509.Name([x509.NameAttribute(NameOID.COMMON_NAME, "Stub server test CA")])
            self._ca = self._sign(self._builder(name, self._key.public_key(), 3650)
                                  .add_extension(x509.BasicConstraints(ca=True, path_length=0), critical=True)
                                  .add_extension(x509.KeyUsage(False, False, False, False, False, True, True, False, False), critical=True)
                                  .add_extension(x509.SubjectKeyIdentifier.from_public_key(self._key.public_key()), critical=False),
                                  name)
            self._write(self.ca_file, self._ca.public_bytes(serialization.Encoding.PEM))
        self._host_key = self._load_key("host.key")
        self._contexts = {}
        self._lock = threading.Lock()

    def _load_key(self, name):
        path = os.path.join(self.dir, name)
        if os.path.exists(path):
            with open(path, "rb") as f:
                return serialization.load_pem_private_key(f.read(), None)
        key = rsa.generate_private_key(public_exponent=65537, key_size=2048)
        self._write(path, key.private_bytes(serialization.Encoding.PEM, serialization.PrivateFormat.TraditionalOpenSSL,
                                            serialization.NoEncryption()))
        return key

    @staticmethod
    def _write(path, data):
        with open(path, "wb") as f:
            f.write(data)

    @staticmethod
    def _builder(subject, public_key, days):
        now = datetime.datetime.now(datetime.timezone.utc)
        return (x509.CertificateBuilder().subject_name(subject).public_key(public_key)
                .serial_number(x509.random_serial_number())
                .not_valid_before(now - datetime.timedelta(days=1)).not_valid_after(now + datetime.timedelta(days=days)))

    def _sign(self, builder, issuer):
        return builder.issuer_name(issuer).sign(self._key, hashes.SHA256())

    def context_for(self, host):
        """A server-side TLS context whose certificate names the host and chains to the CA."""
        with self._lock:
            if host not in self._contexts:
                name = x509.Name([x509.NameAttribute(NameOID.COMMON_NAME, host[:64])])
                cert = self._sign(self._builder(name, self._host_key.public_key(), 365)
                                  .add_extension(x509.SubjectAlternativeName([x509.DNSName(host)]), critical=False)
                                  .add_extension(x509.BasicConstraints(ca=False, path_length=None), critical=True)
                                  .add_extension(x509.ExtendedKeyUsage([ExtendedKeyUsageOID.SERVER_AUTH]), critical=False)
                                  .add_extension(x509.AuthorityKeyIdentifier.from_issuer_public_key(self._key.public_key()),
                                                 critical=False),
                                  self._ca.subject)
                path = os.path.join(self.dir, "hosts", host + ".pem")
                self._write(path, cert.public_bytes(serialization.Encoding.PEM)
                            + self._ca.public_bytes(serialization.Encoding.PEM)
                            + self._host_key.private_bytes(serialization.Encoding.PEM,
                                                           serialization.PrivateFormat.TraditionalOpenSSL,
                                                           serialization.NoEncryption()))
                context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
                context.load_cert_chain(path)
                self._contexts[host] = context
            return self._contexts[host]
