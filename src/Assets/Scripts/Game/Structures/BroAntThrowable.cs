//-----------------------------------------
//  Broant Throwable
//-----------------------------------------
using UnityEngine;

/// <summary>
/// Declares no members of its own, so everything comes from StructureUnit.
/// </summary>
public class BroAntThrowable : StructureUnit
{
}
