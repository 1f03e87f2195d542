using UnityEngine;

/// <summary>
/// Registry of processing facilities on the map.
/// </summary>
public class ProcessingFacilityManagerBox : FieldItemBox<ProcessingFacilityManager>
{
}
