/*
 * A Unity PropertyAttribute that keeps the System.Type given to its constructor in propType.
 */
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute {
    public System.Type propType;

    public BitMaskAttribute(System.Type aType) {
        propType = aType;
    }
}
