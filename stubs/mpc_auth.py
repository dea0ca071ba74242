# Stand-in for the MPC auth sign-in service (AppSettings.MpcAuthHost): issues an OTP for a seed and user id,
# and logs in only with an OTP it issued, answering a hashed user id and a public key derived from the user id.
# Usage: python3 mpc_auth.py PORT
import hashlib, secrets, sys
from standin import serve

issued = {}


def get_otp(handler, body):
    otp = "%06d" % secrets.randbelow(1000000)
    issued[(str(body["seed"]), body["user_id"])] = otp
    return 200, {"otp": otp}


def login_otp(handler, body):
    key = (str(body.get("seed")), body.get("user_id"))
    if body.get("otp") is None or issued.get(key) != body.get("otp"):
        return 401, {"error": "INVALID_OTP"}
    del issued[key]
    hashed = hashlib.sha256(body["user_id"].encode()).hexdigest()
    return 200, {"hashed_user_id": hashed, "public_key": "0x" + hashlib.sha256(("public:" + hashed).encode()).hexdigest()[:40]}


serve(int(sys.argv[1]), {("POST", "/v1/get_otp"): get_otp, ("POST", "/v1/login_otp"): login_otp})
