# Stand-in for the SMTP server (MailSettings): implicit TLS with the certificate and key given, AUTH with the
# configured username and password only, each accepted message stored as a file NNNNN.eml in the mail folder.
# Runs on Debian's python3-aiosmtpd. Usage: python3 smtp.py PORT USERNAME PASSWORD CERT KEY MAIL_FOLDER
import os, ssl, sys, time
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult

port, username, password, cert, key, folder = sys.argv[1:7]
os.makedirs(folder, exist_ok=True)


def authenticator(server, session, envelope, mechanism, auth_data):
    ok = auth_data.login == username.encode() and auth_data.password == password.encode()
    return AuthResult(success=ok, handled=False)


class Store:
    async def handle_DATA(self, server, session, envelope):
        name = "%05d.eml" % (len(os.listdir(folder)) + 1)
        with open(os.path.join(folder, name), "wb") as mail:
            mail.write(envelope.original_content)
        return "250 Message accepted"


context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.load_cert_chain(cert, key)
Controller(Store(), hostname="127.0.0.1", port=int(port), ssl_context=context, authenticator=authenticator,
           auth_required=True, auth_require_tls=False).start()
while True:
    time.sleep(3600)
