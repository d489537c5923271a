Shader "Custom/ConLens" {}
