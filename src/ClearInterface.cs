/*
 * Declares a one-method contract, ResetView, for implementing types.
 */
using UnityEngine;
public interface ClearInterface
{
    void ResetView();
}
