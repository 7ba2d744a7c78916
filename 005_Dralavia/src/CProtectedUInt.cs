/*
 * Keeps a uint in a plain field and also as five two-digit decimal groups, each stored as 199
 * minus the group. recalculate and changeValue rebuild the value from the groups. If any group is
 * outside 100–199, the object resets to zero.
 */
using System;

public class CProtectedUInt {

    private readonly uint baseValue;
    private uint[] digits;
    private uint value;

    public CProtectedUInt() {
        this.baseValue = 199;
        this.resetValue();
    }

    public CProtectedUInt(uint value)
        : this() {
        this.setValue(value);
    }

    public uint getValue() {
        return this.value;
    }

    public void setValue(uint value) {
        this.value = value;
        this.storeDigits(value);
    }

    /// <summary>
    /// Applies the change (old value to new) to the decoded copy. If both copies match, the result
    /// is simply the new value.
    /// </summary>
    public void changeValue(uint value) {
        uint num = this.readDigits();
        uint num2 = this.value - value;
        this.value = num - num2;
        this.storeDigits(this.value);
    }

    public void resetValue() {
        this.value = 0U;
        this.digits = new uint[] {
            this.baseValue,
            this.baseValue,
            this.baseValue,
            this.baseValue,
            this.baseValue
        };
    }

    public void recalculate() {
        this.value = this.readDigits();
    }

    private void storeDigits(uint number) {
        // For example, 1234 formats as "00 00 00 12 34", giving groups {199,199,199,187,165}.
        string text = number.ToString("00 00 00 00 00");
        string[] array = text.Split(new char[] {
            ' '
        });
        for (int i = 0; i < this.digits.Length; i++) {
            this.digits[i] = this.baseValue - uint.Parse(array[i]);
        }
    }

    private uint readDigits() {
        string text = string.Empty;
        uint[] array = this.digits;
        for (int i = 0; i < array.Length; i++) {
            uint num = array[i];
            // Each entry must encode 0–99, so it must lie between 100 and 199.
            if (num < this.baseValue - 99U || num > this.baseValue) {
                this.resetValue();
                return this.getValue();
            }
            text += (this.baseValue - num).ToString("00");
        }
        return uint.Parse(text);
    }
}
