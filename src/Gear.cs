/*
 * Serializable record for one weapon, artifact, consumable or key item: its stats, special flags,
 * on-consume effects, buffs, shop data and stock count. The copy constructor builds an independent
 * copy, including fresh Buffs objects, and CompareTo checks a subset of fields for equality.
 * getMult turns the flags and stat fields into the multiplier asked for by a MultType. SpecialText
 * and SpecialWithoutNone pick one label for display, and CanHaveMore and CanBuyMore limit stock
 * and purchases. The static helpers add and strip the bracketed type prefix in item names.
 */
using System;
using UnityEngine;

[Serializable]
public class Gear
{
    public String name = String.Empty;
    public int id = -1;
    public GearType gearType;// Arma o armadura
    public float physicDamage = 1f, magicDamage = 1f;
    public float critical = 1f, criticalDmg = 1f;
    public float pArmor = 0f, mArmor = 0f;
    public bool soulUp = false;
    public bool healthRegen = false;
    public bool kiRegen = false;
    public bool zeonRegen = false;
    public bool resFisica = false;
    public bool resMagica = false;
    public bool resUp = false;
    public bool expUp = false;
    public float onConsumeHP = 0f;
    public float onConsumeKi = 0f;
    public float onConsumeZeon = 0f;
    public float onConsumeExp = 0f;
    public int onConsumeSouls = 0;
    public bool destroyedOnConsume = true;
    public int consumeSpecial = -1;
    public Buffs[] buffs;
    public int coste = 1000;
    /// <summary>
    /// Current stock; CanHaveMore compares it against maxAmount.
    /// </summary>
    public int amount;
    public int maxAmount = 99;
    /// <summary>
    /// -1 is non-zero, so without a limiting switch CanBuyMore returns true; only 0 blocks buying.
    /// </summary>
    public int maxBuyableItems = -1;
    public bool canBeSold = true;
    /// <summary>
    /// When set, this switch's value is checked against maxBuyableItems instead of using
    /// maxBuyableItems alone.
    /// </summary>
    public E_PSwitchs limitedAmountBySwitch = E_PSwitchs.PS_NULL;
    public int tier = 0;
    public bool keyItem = false;
    public bool resetSkills = false;
    public String description = String.Empty;
    public String model = String.Empty;

    public Gear()
    { }

    // Copiar Gear!!!
    public Gear(Gear refGear)
    {
        id = refGear.id;
        name = refGear.name;
        gearType = refGear.gearType;
        physicDamage = refGear.physicDamage;
        magicDamage = refGear.magicDamage;
        critical = refGear.critical;
        criticalDmg = refGear.criticalDmg;
        pArmor = refGear.pArmor;
        mArmor = refGear.mArmor;
        soulUp = refGear.soulUp;
        healthRegen = refGear.healthRegen;
        kiRegen = refGear.kiRegen;
        zeonRegen = refGear.zeonRegen;
        resFisica = refGear.resFisica;
        resMagica = refGear.resMagica;
        resUp = refGear.resUp;
        expUp = refGear.expUp;
        onConsumeHP = refGear.onConsumeHP;
        onConsumeKi = refGear.onConsumeKi;
        onConsumeZeon = refGear.onConsumeZeon;
        onConsumeExp = refGear.onConsumeExp;
        onConsumeSouls = refGear.onConsumeSouls;
        destroyedOnConsume = refGear.destroyedOnConsume;
        consumeSpecial = refGear.consumeSpecial;
        // A null source array becomes an empty array, so the copy always has buffs set and the
        // loop below is safe.
        buffs = new Buffs[refGear.buffs != null ? refGear.buffs.Length : 0];
        for (int i = 0; i < buffs.Length; i++)
        {
            buffs[i] = new Buffs(refGear.buffs[i]);
        }
        coste = refGear.coste;
        maxAmount = refGear.maxAmount;
        maxBuyableItems = refGear.maxBuyableItems;
        canBeSold = refGear.canBeSold;
        limitedAmountBySwitch = refGear.limitedAmountBySwitch;
        tier = refGear.tier;
        keyItem = refGear.keyItem;
        description = refGear.description;
        model = refGear.model;
        // amount is copied too, so the copy keeps the source's stock count.
        amount = refGear.amount;
        resetSkills = refGear.resetSkills;
    }

    /// <summary>
    /// Returns a bool, not an ordering. It compares identity, stats, flags and shop limits only;
    /// amount, buffs, the on-consume values, maxAmount, canBeSold, description and model are not
    /// compared, and floats are matched exactly.
    /// </summary>
    public bool CompareTo(Gear refGear)
    {
        return (this.id == refGear.id &&
                this.name == refGear.name &&
                this.gearType == refGear.gearType &&
                this.physicDamage == refGear.physicDamage &&
                this.magicDamage == refGear.magicDamage &&
                this.critical == refGear.critical &&
                this.criticalDmg == refGear.criticalDmg &&
                this.pArmor == refGear.pArmor &&
                this.mArmor == refGear.mArmor &&
                this.soulUp == refGear.soulUp &&
                this.healthRegen == refGear.healthRegen &&
                this.kiRegen == refGear.kiRegen &&
                this.zeonRegen == refGear.zeonRegen &&
                this.resFisica == refGear.resFisica &&
                this.resMagica == refGear.resMagica &&
                this.resUp == refGear.resUp &&
                this.expUp == refGear.expUp &&
                this.coste == refGear.coste &&
                this.limitedAmountBySwitch == refGear.limitedAmountBySwitch &&
                this.tier == refGear.tier &&
                this.maxBuyableItems == refGear.maxBuyableItems &&
                this.keyItem == refGear.keyItem &&
                this.resetSkills == refGear.resetSkills
                );
    }

    // Nuevo, obtener multiplicador para xp, soulup, ...
    public float getMult(MultType type)
    {
        // Flags give fixed bonuses: 1.1 for experience and 1.2 for pickups and the regenerations.
        // Damage and critical values are returned as stored, and any other type gives 1.
        switch (type)
        {
            case MultType.Exp:
                return expUp ? 1.1f : 1f;
            case MultType.PickUp:
                return soulUp ? 1.2f : 1f;
            case MultType.PhysicalArmor:
                // The armor value is added, not multiplied: with resUp and pArmor 0.1 the result
                // is 1.15 + 0.1 = 1.25. resUp raises both armor types.
                return (resFisica || resUp ? 1.15f : 1f) + pArmor;
            case MultType.MagicalArmor:
                return (resMagica || resUp ? 1.15f : 1f) + mArmor;
            case MultType.KiRegen:
                return kiRegen ? 1.2f : 1f;
            case MultType.ZeonRegen:
                return zeonRegen ? 1.2f : 1f;
            case MultType.HealthRegen:
                return healthRegen ? 1.2f : 1f;
            case MultType.Critical:
                return critical;
            case MultType.CriticalDamage:
                return criticalDmg;
            case MultType.PhysicalDamage:
                return physicDamage;
            case MultType.MagicalDamage:
                return magicDamage;
            default:
                return 1f;
        }
    }

    public String SpecialText()
    {
        String special = SpecialWithoutNone();
        if (!String.IsNullOrEmpty(special))
        {
            return special;
        }
        else
        {
            return "None";
        }
    }

    /// <summary>
    /// Checks the flags in a fixed order and reports only the first one set, so an item with both
    /// soulUp and expUp shows "Soul Up".
    /// </summary>
    public String SpecialWithoutNone()
    {
        if (soulUp)
        {
            return "Soul Up";
        }
        else if (healthRegen)
        {
            return "Health Regen";
        }
        else if (kiRegen)
        {
            return "Ki Regen";
        }
        else if (zeonRegen)
        {
            return "Zeon Regen";
        }
        else if (resFisica)
        {
            return "Res. Fisica";
        }
        else if (resMagica)
        {
            return "Res. Magica";
        }
        else if (resUp)
        {
            return "Res. Up";
        }
        else if (expUp)
        {
            return "Exp. Up";
        }
        else
        {
            return String.Empty;
        }
    }

    public bool CanHaveMore()
    {
        return amount < maxAmount;
    }

    public bool CanBuyMore()
    {
        // Buying is allowed while the switch is not greater than maxBuyableItems, as judged by
        // GreaterThan in the shared PersistentData.
        if (limitedAmountBySwitch != E_PSwitchs.PS_NULL)
        {
            return !PersistentData.FindPersistenData().Switchs.GreaterThan(limitedAmountBySwitch, maxBuyableItems);
        }
        return maxBuyableItems != 0;
    }

    public static String GetItemIcon(GearType type)
    {
        switch (type)
        {
            case GearType.Weapon:
                return "[weapon] ";
            case GearType.Artifact:
                return "[artifact] ";
            case GearType.Consumable:
                return "[consumable] ";
            case GearType.Other:
                return "[key] ";
            default:
                return String.Empty;
        }
    }

    /// <summary>
    /// A null or empty name gives null, not an empty string.
    /// </summary>
    public static String RemoveItemIcon(String itemName)
    {
        if (String.IsNullOrEmpty(itemName))
        {
            return null;
        }
        // Removes every occurrence of each prefix anywhere in the name, including the trailing
        // space that GetItemIcon adds.
        return itemName.Replace("[weapon] ", String.Empty).Replace("[artifact] ", String.Empty).Replace("[consumable] ", String.Empty).Replace("[key] ", String.Empty);
    }
}
