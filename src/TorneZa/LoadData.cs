/*
 * Declares an empty class with no fields or methods.
 */
using UnityEngine;

namespace TorneZa
{
    public class LoadData
    {
        
    }
}
