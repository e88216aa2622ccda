/*
 * Wraps one wave action as a balance asset.
 */
using Balance;

public class WaveSetting : BalanceObject
{
    public IWaveAction Wave;
}
