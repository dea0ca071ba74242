# Stand-in for the Arthera SMP API (ArtheraSMPSettings.Host): a login with the configured username and password
# gives a token; with that token, accounts are whitelisted and the subscriptions of a wallet address listed
# (one for a whitelisted address). Usage: python3 arthera_smp.py PORT USERNAME PASSWORD
import secrets, sys
from standin import serve

port, username, password = int(sys.argv[1]), sys.argv[2], sys.argv[3]
tokens, whitelisted = set(), set()


def authorized(handler):
    return handler.headers.get("Authorization", "").removeprefix("Bearer ") in tokens


def login(handler, body):
    if (body or {}).get("username") != username or body.get("password") != password:
        return 401, {"error": "WRONG_CREDENTIALS"}
    token = secrets.token_hex(16)
    tokens.add(token)
    return 200, {"token": token}


def whitelist(handler, body):
    if not authorized(handler):
        return 401, {"error": "INVALID_TOKEN"}
    if not (body or {}).get("accountId"):
        return 400, {"error": "ACCOUNT_MISSING"}
    whitelisted.add(body["accountId"])
    return 200, {"accountId": body["accountId"], "whitelisted": True}


def subscriptions(handler, body, address):
    if not authorized(handler):
        return 401, {"error": "INVALID_TOKEN"}
    return 200, [{"id": "sub-" + address, "walletAddress": address}] if address in whitelisted else []


serve(port, {("POST", "/login"): login, ("POST", "/whitelist"): whitelist, ("GET", "/subscriptions/([^/]+)"): subscriptions})
