/*
 * Order line row type that adds nothing to OrderLineDialogBase.
 */
using UnityEngine;

public class OrderLineMenuFunassyi : OrderLineDialogBase {
}
