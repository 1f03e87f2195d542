/*
 * Serializable age band from fromAge to toAge, with community, charge and chargeLimit settings.
 */
using System;


[System.Serializable]
public class AgeLimitModel {

	public string name;
	public int fromAge;
	public int toAge;
	public bool community;
	public bool charge;
	public int chargeLimit;

}
