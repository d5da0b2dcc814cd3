/*
 * An empty PropertyAttribute subclass that serves only as a tag on serialized fields.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute{};
