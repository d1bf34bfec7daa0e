/*
 * Exposes the fixed algorithm code read-only and lets callers read or replace the key material.
 */
using SBCryptoProv;

namespace SBCryptoProvBuiltInHash;

public partial class TElBuiltInHashFunction
{
    public int Algorithm { get => this.FAlgorithm; }

    public TElCustomCryptoKey KeyMaterial { get => this.FKeyMaterial; set => this.FKeyMaterial = value; }
}
