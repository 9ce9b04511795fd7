"""The tests' SMTP server (aiosmtpd). Usage: smtp_server.py PLAIN_PORT TLS_PORT CERT KEY MAILDIR USER PASSWORD REFUSED_DOMAIN

PLAIN_PORT offers STARTTLS and AUTH, TLS_PORT speaks TLS from the start. RCPT to REFUSED_DOMAIN is refused
with 550. Each received mail is written into MAILDIR with its envelope recipients in an X-Rcpt header."""
import logging
import os
import ssl
import sys
import threading
import uuid

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult

logging.getLogger("mail.log").setLevel(logging.ERROR)  # aiosmtpd warns of its own deprecated login_data
plain_port, tls_port, cert, key, maildir, user, password, refused = sys.argv[1:]
context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.load_cert_chain(cert, key)


class Handler:
    async def handle_RCPT(self, server, session, envelope, address, options):
        if address.endswith("@" + refused):
            return "550 5.1.1 Mailbox unavailable"
        envelope.rcpt_tos.append(address)
        return "250 OK"

    async def handle_DATA(self, server, session, envelope):
        with open(os.path.join(maildir, uuid.uuid4().hex + ".eml"), "wb") as f:
            f.write(b"X-Rcpt: " + ", ".join(envelope.rcpt_tos).encode() + b"\r\n" + envelope.original_content)
        return "250 OK"


def authenticate(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=auth_data.login == user.encode() and auth_data.password == password.encode(), handled=False)


options = dict(hostname="127.0.0.1", authenticator=authenticate, auth_require_tls=False)
Controller(Handler(), port=int(plain_port), tls_context=context, **options).start()
Controller(Handler(), port=int(tls_port), ssl_context=context, **options).start()
threading.Event().wait()
