# Stand-in for the organisers' SMTP server: SMTPS on 127.0.0.1:465 that accepts the configured
# login and delivers every message into a Maildir. The work is done by Debian's python3-aiosmtpd.
# Usage: /usr/bin/python3 smtpserver.py CERT KEY MAILDIR (login from GALLENEX_SMTP_USER and
# GALLENEX_SMTP_PASSWORD).
import os, signal, ssl, sys
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult

cert, key, maildir = sys.argv[1:4]
user = os.environ["GALLENEX_SMTP_USER"].encode("utf-8")
password = os.environ["GALLENEX_SMTP_PASSWORD"].encode("utf-8")


def authenticate(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=auth_data.login == user and auth_data.password == password)


context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.load_cert_chain(cert, key)
controller = Controller(Mailbox(maildir), hostname="127.0.0.1", port=465, ssl_context=context,
                        authenticator=authenticate, auth_require_tls=False)
controller.start()
signal.pause()
