using UnityEngine;

/// <summary>
/// Raised by Character.TakeDamage after the health is lowered; Enemy.OnTakeDamage has this shape.
/// </summary>
public delegate void TakeDamageCallback(int amount, Vector2 force, DamageType damageType);
