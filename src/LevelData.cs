/// <summary>
/// Looks up build-price thresholds from a fixed table using a 1-based level number, so level 1
/// reads element 0 (excellent 5000, good 7000). The overloads without a parameter use
/// ApplicationData.current_level, and only levels 1 and 2 have entries.
/// </summary>
public class LevelData {

	private class BuildPrice {
		private int excellent;
		private int good;

		public BuildPrice (int excellent, int good) {
			this.excellent = excellent;
			this.good = good;
		}

		public int Excellent { get { return excellent; } }
		public int Good { get { return good; } }


	}

	BuildPrice[] levelBuildPrices = new BuildPrice[] {
		new BuildPrice(5000, 7000),
		new BuildPrice(8000, 9000)
	};

	public int GetBuildPriceExcellent () {
		return levelBuildPrices[(ApplicationData.current_level-1)].Excellent;
	}

	public int GetBuildPriceExcellent (int level) {
		return levelBuildPrices[(level-1)].Excellent;
	}

	public int GetBuildPriceGood () {
		return levelBuildPrices[(ApplicationData.current_level-1)].Good;
	}

	public int GetBuildPriceGood (int level) {
		return levelBuildPrices[(level-1)].Good;
	}
}
