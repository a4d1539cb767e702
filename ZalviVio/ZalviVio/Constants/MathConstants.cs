/*
 * Defines a single shared numeric tolerance constant, Tol, of 0.12.
 */
namespace ZalviVio.Constants;

public class MathConstants
{
    public const double Tol = 0.12;
}
