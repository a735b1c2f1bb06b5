/// <summary>
/// Audio type determines how it's played.
/// </summary>


using UnityEngine;




/// <summary>
/// Values run 0 to 3 in declared order.
/// </summary>
public enum Sound_Type

{

	Type_Impact,

	Type_Music,

	Type_Feedback,

	Type_Input

};
