# Stand-in for the Stripe API (PaymentSettings.StripeApiBase): every payment intent is unpaid, except one that a
# test marked as succeeded, with its amount, through POST /test/payment_intents/{id}/succeed {"amount": cents}.
# Usage: python3 stripe.py PORT
import sys
from standin import serve

paid = {}


def payment_intent(handler, body, intent_id):
    amount = paid.get(intent_id)
    return 200, {"id": intent_id, "object": "payment_intent", "amount": amount or 0,
                 "currency": "eur", "status": "succeeded" if amount is not None else "requires_payment_method"}


def succeed(handler, body, intent_id):
    paid[intent_id] = int(body["amount"])
    return payment_intent(handler, body, intent_id)


serve(int(sys.argv[1]), {("GET", "/v1/payment_intents/([^/]+)"): payment_intent,
                         ("POST", "/test/payment_intents/([^/]+)/succeed"): succeed})
