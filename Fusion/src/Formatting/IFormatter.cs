/*
 * Declares two formatting contracts that turn a value into text and parse text back through an out
 * parameter, one plain and one taking UnitSymbols, plus an inch symbol placement enum.
 */
using System;

namespace Fusion.Formatting {
    public interface IFormatter {
        String  ToString( Object value);
        Boolean TryParse( String text, out Object value);
    }

    public interface IQuantityFormatter {
        String  ToString( Object value, UnitSymbols symbols);
        Boolean TryParse( String text, UnitSymbols symbols, out Object value);
    }

    public enum InchSymbolPlacement {
        AfterInches,
        AfterFractions,
    }
}
