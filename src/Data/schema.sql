CREATE TABLE IF NOT EXISTS ShippingByZoneAndWeightZone (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ShippingMethodId INTEGER NOT NULL,
    LowerWeightLimit NUMERIC NULL,
    UpperWeightLimit NUMERIC NULL,
    BasePrice NUMERIC NOT NULL,
    PricePerUnit NUMERIC NOT NULL,
    FreeShippingOverXEnabled INTEGER NOT NULL,
    FreeShippingOverXValue NUMERIC NULL,
    ProductOverridesEnabled INTEGER NOT NULL,
    ExcludeShippableItems INTEGER NOT NULL,
    DisplayOrder INTEGER NOT NULL,
    Hidden INTEGER NULL
);

CREATE TABLE IF NOT EXISTS ShippingByZoneAndWeightZoneCountry (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ZoneId INTEGER NOT NULL,
    CountryId INTEGER NOT NULL,
    StateProvinceId INTEGER NOT NULL,
    Zip TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS ShippingByZoneAndWeightRange (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ShippingMethodId INTEGER NOT NULL,
    HigherLimit NUMERIC NOT NULL,
    "From" NUMERIC NOT NULL,
    SubTotalFrom NUMERIC NULL,
    Subtotalto NUMERIC NULL
);

CREATE TABLE IF NOT EXISTS ShippingByZoneAndWeightRate (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ZoneId INTEGER NOT NULL,
    WeightRangeId INTEGER NOT NULL,
    RateAmount NUMERIC NOT NULL,
    IsRateAmountSet INTEGER NOT NULL
);
