using System;
using System.Linq;
using System.Reflection;
using Handelabra.Sentinels.Engine.Model;

namespace Handelabra.Sentinels.Engine.Model
{
	[Serializable]
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class TokenPool
	{
		[NonSerialized]
		public static string UnluckyPoolIdentifier = "UnluckyPool";
        [NonSerialized]
        public static string BloodswornFavorPoolIdentifier = "BloodswornFavorPool";
        [NonSerialized]
        public static string HeroFavorPoolIdentifier = "HeroFavorPool";

		/// <summary>
		/// Gets the unique key for this token pool
		/// </summary>
		[Obfuscation(Exclude = true)]
		public string Identifier { get; private set; }
		
		/// <summary>
		/// Gets the name of this token pool
		/// </summary>
		[Obfuscation(Exclude = true)]
		public string Name { get; private set; }

        /// <summary>
        /// Gets this token pool's initial value.
        /// </summary>
		[Obfuscation(Exclude = true)]
		public int InitialValue { get; private set; }

        /// <summary>
        /// Gets the smallest value this token pool can hold.
        /// </summary>
		[Obfuscation(Exclude = true)]
		public int? MinimumValue { get; private set; }

        /// <summary>
        /// Gets the largest value this token pool can hold.
        /// </summary>
		[Obfuscation(Exclude = true)]
		public int? MaximumValue { get; private set; }

		/// <summary>
		/// Gets this token pool's display color
		/// </summary>
		[Obfuscation(Exclude = true)]
		public string Color { get; private set; }

		/// <summary>
		/// Gets this token pool's current value
		/// </summary>
		[Obfuscation(Exclude = true)]
		public int CurrentValue { get; private set; }

        /// <summary>
        /// Gets this token pool's card.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public Card CardWithTokenPool { get; private set; }
		
		/// <summary>
		/// The current value is clamped into range from the start. For example, an initial value of
		/// 10 with a maximum of 5 starts the pool at 5.
		/// </summary>
		public TokenPool(string identifier, string name, int initialValue, int? minimumValue, int? maximumValue, string color, Card cardWithTokenPool)
		{
			this.Identifier = identifier;
			this.Name = name;
			this.InitialValue = initialValue;
			this.MinimumValue = minimumValue;
			this.MaximumValue = maximumValue;
			this.Color = color;
            this.CardWithTokenPool = cardWithTokenPool;

            this.SetToInitialValue();
        }

        public void SetToInitialValue()
        {
            this.SetNumberOfTokens(InitialValue);
        }

        /// <summary>
        /// Only the maximum is applied here. For example, 4 plus 3 with a maximum of 5 gives 5. The
        /// minimum is not checked, so a negative amount can drop the value below it.
        /// </summary>
        public void AddTokens(int numberOfTokens)
        {
            int newValue = this.CurrentValue + numberOfTokens;
            if (this.MaximumValue.HasValue)
            {
                this.CurrentValue = Math.Min(newValue, this.MaximumValue.Value);
            }
            else
            {
                this.CurrentValue = newValue;
            }
        }

        /// <summary>
        /// Only the minimum is applied here. For example, 2 minus 3 with a minimum of 0 gives 0.
        /// The maximum is not checked on this path.
        /// </summary>
        public void RemoveTokens(int numberOfTokens)
        {
            int newValue = this.CurrentValue - numberOfTokens;
            if (this.MinimumValue.HasValue)
            {
                this.CurrentValue = Math.Max(newValue, this.MinimumValue.Value);
            }
            else
            {
                this.CurrentValue = newValue;
            }
        }

		/// <summary>
		/// The minimum is applied first, then the maximum. If the minimum is above the maximum, the
		/// maximum wins.
		/// </summary>
		public void SetNumberOfTokens(int numberOfTokens)
		{
			int newValue = numberOfTokens;
			if (this.MinimumValue.HasValue)
			{
				newValue = Math.Max(newValue, this.MinimumValue.Value);
			}
			if (this.MaximumValue.HasValue)
			{
				newValue = Math.Min(newValue, this.MaximumValue.Value);
			}
			this.CurrentValue = newValue;
		}
	}
}
