/*
 * Declares an empty CrossSceneSingelton subtype with no members of its own.
 */
using UnityEngine;

namespace PurchasingSystem
{
	public class Validator : CrossSceneSingelton<Validator>
	{
	}
}
